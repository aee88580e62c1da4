
namespace ZenlaNia.Garvetro
{
    public interface IHasElectronicAddress
    {
        /// <summary>
        /// Address is the only settable member of this contract. The others are read-only.
        /// </summary>
        string Address { get; set; }
        ElectronicAddressUri AddressUri { get; }
        bool IsElectronicAddressSubType { get; }
        Project Project { get; }
    }
}
