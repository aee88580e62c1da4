using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;

namespace ZenlaNia.Garvetro.Licensing;
/// <summary>
/// Represents a wrapper for ClaimsPrincipal that delegates to an exchangeable underlying principal.
/// Designed for use at the AppDomain level as a thread principal.
/// </summary>
public class GarvetroPrincipal : ClaimsPrincipal
{
    /// <summary>
    /// May be null when SetAppDomainPrincipal or SetPrincipal receives null; only Claims and the
    /// FindAll and FindFirst overloads tolerate that, every other member throws
    /// NullReferenceException.
    /// </summary>
    private ClaimsPrincipal _principal;  // Underlying principal

    /// <summary>
    /// Initializes a new instance of the GarvetroPrincipal class with an underlying ClaimsPrincipal.
    /// </summary>
    /// <param name="principal">The ClaimsPrincipal to wrap.</param>
    private GarvetroPrincipal(ClaimsPrincipal principal)
    {
        // Private so that instances come only from SetAppDomainPrincipal, which keeps one wrapper
        // per AppDomain.
        _principal = principal;
    }

    /// <summary>
    /// Sets or updates the underlying ClaimsPrincipal.
    /// </summary>
    /// <param name="principal">The new principal to use.</param>
    public void SetPrincipal(ClaimsPrincipal principal)
    {
        // Swapping the target here changes what every thread holding this wrapper sees at once,
        // without reassigning any thread principal.
        _principal = principal;
    }

    /// <summary>
    /// Adds identities to the underlying principal.
    /// </summary>
    /// <param name="identities">A collection of ClaimsIdentity instances to add.</param>
    public override void AddIdentities(IEnumerable<ClaimsIdentity> identities)
    {
        // Identities are added to the current underlying principal and are lost when it is later
        // replaced.
        _principal.AddIdentities(identities);
    }

    /// <summary>
    /// Adds a single identity to the underlying principal.
    /// </summary>
    /// <param name="identity">The ClaimsIdentity to add.</param>
    public override void AddIdentity(ClaimsIdentity identity)
    {
        _principal.AddIdentity(identity);
    }

    /// <summary>
    /// Gets the Claims with fallback to empty collection if no underlying principal is present.
    /// </summary>
    public override IEnumerable<Claim> Claims => _principal?.Claims ?? Enumerable.Empty<Claim>();

    /// <summary>
    /// Creates a clone of the underlying principal.
    /// </summary>
    /// <returns>A clone of the underlying principal.</returns>
    public override ClaimsPrincipal Clone()
    {
        // The clone copies the underlying principal, not this wrapper, so it no longer follows
        // later SetPrincipal calls.
        return _principal.Clone();
    }

    /// <summary>
    /// Compares the underlying principal with another object.
    /// </summary>
    /// <param name="obj">The object to compare with.</param>
    /// <returns>true if equal to the underlying principal, false otherwise.</returns>
    public override bool Equals(object obj)
    {
        // Delegates to the underlying principal, so the wrapper is not equal to itself by this
        // method, and equality shifts whenever the principal is swapped.
        return _principal.Equals(obj);
    }

    /// <summary>
    /// Finds all claims of the underlying principal matching the predicate.
    /// </summary>
    /// <param name="match">The predicate to match the claims.</param>
    /// <returns>The matching claims, or null if no underlying principal is present.</returns>
    public override IEnumerable<Claim> FindAll(Predicate<Claim> match)
    {
        // Returns null, not an empty sequence, when no principal is set, unlike Claims.
        return _principal?.FindAll(match);
    }

    /// <summary>
    /// Finds all claims of the underlying principal with the specified type.
    /// </summary>
    /// <param name="type">The claim type.</param>
    /// <returns>The matching claims, or null if no underlying principal is present.</returns>
    public override IEnumerable<Claim> FindAll(string type)
    {
        return _principal?.FindAll(type);
    }

    /// <summary>
    /// Finds the first claim of the underlying principal matching the predicate.
    /// </summary>
    /// <param name="match">The predicate to match the claim.</param>
    /// <returns>The first matching claim, or null.</returns>
    public override Claim FindFirst(Predicate<Claim> match)
    {
        return _principal?.FindFirst(match);
    }

    /// <summary>
    /// Finds the first claim of the underlying principal with the specified type.
    /// </summary>
    /// <param name="type">The claim type.</param>
    /// <returns>The first matching claim, or null.</returns>
    public override Claim FindFirst(string type)
    {
        return _principal?.FindFirst(type);
    }

    /// <summary>
    /// Returns the hash code of the underlying principal.
    /// </summary>
    public override int GetHashCode()
    {
        // The hash changes when the underlying principal is replaced, so a wrapper stored in a
        // hash-based collection can no longer be found.
        return _principal.GetHashCode();
    }

    /// <summary>
    /// Checks if the underlying principal has the specified claim.
    /// </summary>
    /// <param name="match">The predicate to match the claim.</param>
    /// <returns>True if the claim exists in the underlying principal, false otherwise.</returns>
    public override bool HasClaim(Predicate<Claim> match)
    {
        return _principal.HasClaim(match);
    }

    /// <summary>
    /// Checks if the underlying principal has the specified claim type and value.
    /// </summary>
    /// <param name="type">The claim type.</param>
    /// <param name="value">The claim value.</param>
    /// <returns>True if the claim exists in the underlying principal, false otherwise.</returns>
    public override bool HasClaim(string type, string value)
    {
        return _principal.HasClaim(type, value);
    }

    /// <summary>
    /// Gets the Identities of the underlying principal.
    /// </summary>
    public override IEnumerable<ClaimsIdentity> Identities => _principal.Identities;

    /// <summary>
    /// Gets the Identity of the underlying principal.
    /// </summary>
    public override IIdentity Identity => _principal.Identity;

    /// <summary>
    /// Checks if the underlying principal is in the specified role.
    /// </summary>
    /// <param name="role">The role to check.</param>
    /// <returns>True if in the role, false otherwise.</returns>
    public override bool IsInRole(string role)
    {
        return _principal.IsInRole(role);
    }

    /// <summary>
    /// Provides a string representation of the underlying principal.
    /// </summary>
    /// <returns>The ToString result of the underlying principal.</returns>
    public override string ToString()
    {
        return _principal.ToString();
    }

    /// <summary>
    /// Not synchronized; two threads calling SetAppDomainPrincipal first at the same time can each
    /// create a wrapper.
    /// </summary>
    private static GarvetroPrincipal _current; // Single static instance for AppDomain principal
    /// <summary>
    /// Sets the AppDomain's thread principal to a GarvetroPrincipal instance.
    /// If the GarvetroPrincipal instance already exists, updates it in place.
    /// </summary>
    /// <param name="principal">The ClaimsPrincipal to set as the underlying principal.</param>
    public static void SetAppDomainPrincipal(ClaimsPrincipal principal)
    {
        if (_current == null)
        {
            _current = new GarvetroPrincipal(principal);
            // SetThreadPrincipal may be called only once per AppDomain, which is why later calls
            // update the existing wrapper instead.
            AppDomain.CurrentDomain.SetThreadPrincipal(_current);
        }
        else
        {
            // Only the first call registers the AppDomain default; later calls just retarget the
            // shared wrapper.
            _current.SetPrincipal(principal);
        }

        // Also set Thread.CurrentPrincipal for the calling thread
        Thread.CurrentPrincipal = _current;
    }
}
