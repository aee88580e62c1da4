/*
 * Decides whether the picker may alter an MSHTML page. CanModifyDocument first rejects documents
 * with no HTML head content, then CanModifyPage rejects pages built by one of the listed wiki
 * generators or containing the noGarvetroPicker marker, and finally passes the page address to
 * SiteIsBlacklisted. That check runs a fixed chain of URL substring tests, then a cached list of
 * regular expressions loaded once from text files and registry values. An error in CanModifyPage
 * is traced and yields "not modifiable", while an error in SiteIsBlacklisted is traced and yields
 * "not blacklisted".
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using mshtml;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Text.RegularExpressions;

namespace ZenlaNia.Garvetro.IEPicker.Html
{
	[ComVisible(false)]
	internal static class HtmlDocumentManager
	{
		/// <summary>
		/// Null until the first URL gets past every fixed check, then filled once and kept for the
		/// life of the process, so later edits to the files or registry values are not picked up.
		/// </summary>
		static List<string> _blackList;
		
		/// <summary>
		/// IsTextDocument runs first and short-circuits, so CanModifyPage only sees documents whose
		/// head has content.
		/// </summary>
		internal static bool CanModifyDocument(HTMLDocument doc)
		{
			return !IsTextDocument(doc) && CanModifyPage(doc);
		}
		
		static private bool IsTextDocument(HTMLDocument doc)
		{				
			// A document without a head element, or one that is not an HTML document, is
			// treated like a text document.
			DispHTMLDocument dispDoc = doc as DispHTMLDocument;
			if (dispDoc == null) return true;
			// item(null, 0) returns the first head element, or null when the document has none.
			IHTMLElement head = (IHTMLElement)dispDoc.getElementsByTagName("head").item(null,0);
			if (head == null) return true;
			String innerHtml = head.innerHTML;
			return String.IsNullOrEmpty(innerHtml);				
		}
		static private bool CanModifyPage(HTMLDocument doc)
		{						
			try
			{
				IHTMLElement head = (IHTMLElement)(doc as DispHTMLDocument).getElementsByTagName("head").item(null,0);
				String innerHtml = head.innerHTML;
				if (String.IsNullOrEmpty(innerHtml)) return false;
				// Matches a generator meta tag whose content starts with one of the listed wiki
				// names, with quotes optional; because name must come before content in the
				// markup, a tag that lists content first does not match.
				Match match = Regex.Match(innerHtml, @"name=""{0,1}generator.+?content=""{0,1}(DokuWiki|Kwiki|MediaWiki|MoinMoin|Oddmuse|PbWiki|PhpWiki|PmWiki|SlipSlap|TikiWiki|UseMod|WakkaWiki|WikkaWiki)",RegexOptions.IgnoreCase);
				if (match.Success) return false;
				
				try
				{				
					// Case-sensitive search of the whole document markup, so the marker counts
					// anywhere, including in visible text.
					if (!(doc as DispHTMLDocument).documentElement.innerHTML.IndexOf("noGarvetroPicker").Equals(-1))
					{
						PickerEngine.Trace("noGarvetroPicker-Attribute found","CanModifyPage");
						return false;
					}				
				}
				catch(Exception ex)
				{
					// A failure to read the markup is only logged, and the blacklist check below
					// still decides the result.
					PickerEngine.Trace(ex,"CanModifyPage");				    
				}
				
				// A cast that fails here raises NullReferenceException, which the outer catch
				// turns into false.
				return !SiteIsBlacklisted(((doc as DispHTMLDocument).location as IHTMLLocation).href);				
				
			}
			catch(Exception ex)
			{
				PickerEngine.Trace(ex,"CanModifyPage");
				return false;
			}
		}

		/// <summary>
		/// Returns true when the lowercased URL contains any fixed fragment or matches any loaded
		/// pattern; an empty or null URL is never blacklisted.
		/// </summary>
		internal static bool SiteIsBlacklisted(String url)
		{			
			if (String.IsNullOrEmpty(url)) return false;
			try
			{				
				url = url.ToLowerInvariant();
				if (url == "about:blank") return true;
				
				if (!url.IndexOf("buchhandel.de/").Equals(-1)) return true;
								
				if (!url.IndexOf("google").Equals(-1))
				{
					// These two exceptions return false right away, so such URLs skip every later
					// fragment and the loaded pattern list.
					if (!url.IndexOf("books.google").Equals(-1)) return false;
					if (!url.IndexOf("scholar.google").Equals(-1)) return false;
					return true;
				}
				if (!url.IndexOf("gmail").Equals(-1)) return true;
				if (!url.IndexOf("milibib.de").Equals(-1)) return true;
				if (!url.IndexOf("mika.").Equals(-1)) return true;
				if (!url.IndexOf("mika-express").Equals(-1)) return true;
				if (!url.IndexOf("crm").Equals(-1)) return true;
				if (!url.IndexOf("zfl2.hbz-nrw.de").Equals(-1)) return true;
				if (!url.IndexOf("siegen.de/cms/").Equals(-1)) return true;
				if (!url.IndexOf("email.uni-rostock.de").Equals(-1)) return true;
				if (!url.IndexOf("mail.").Equals(-1)) return true;
				if (!url.IndexOf("typo3").Equals(-1)) return true;
				if (!url.IndexOf("banking").Equals(-1)) return true;
				if (!url.IndexOf("thlv.de/vis/").Equals(-1)) return true;
				if (!url.IndexOf("kssgnet.ch").Equals(-1)) return true;
				if (!url.IndexOf("read.amazon.com").Equals(-1)) return true;
				if (!url.IndexOf("tlda.thlv.de").Equals(-1)) return true;
				if (!url.IndexOf("http://www.ixtheo.de").Equals(-1)) return true;
				if (!url.IndexOf("http://www.upress.uni-kassel.de").Equals(-1)) return true;
				if (!url.IndexOf("http://sample-vendor.example").Equals(-1)) return true;
				if (!url.IndexOf("academic-linkshare.de").Equals(-1)) return true;
				if (!url.IndexOf("lss2.sub.uni-hamburg.de").Equals(-1)) return true;
				if (!url.IndexOf("lss.sub.uni-hamburg.de").Equals(-1)) return true;
				if (!url.IndexOf("service.garvetro.com").Equals(-1)) return true;
				if (!url.IndexOf("cms").Equals(-1)) return true;
				if (!url.IndexOf("forum.").Equals(-1)) return true;
				if (!url.IndexOf("studip").Equals(-1)) return true;
				if (!url.IndexOf("microsoft.com").Equals(-1)) return true;
				if (!url.IndexOf("facebook.com").Equals(-1)) return true;
				if (!url.IndexOf("youtube.com").Equals(-1)) return true;
				if (!url.IndexOf("mangospring.com").Equals(-1)) return true;
				if (!url.IndexOf("mangoapps.com").Equals(-1)) return true;
				if (!url.IndexOf("twitter.com").Equals(-1)) return true; 	
				if (!url.IndexOf("imperia.").Equals(-1)) return true;
				if (!url.IndexOf("allsecur.de").Equals(-1)) return true;
				if (!url.IndexOf("infodeskpro.").Equals(-1)) return true;	
				if (!url.IndexOf("olb.de").Equals(-1)) return true;
				if (!url.IndexOf("wordpress.com").Equals(-1)) return true; 
				if (!url.IndexOf("citavibackoffice").Equals(-1)) return true;
				if (!url.IndexOf("zimbra").Equals(-1)) return true;
				if (!url.IndexOf("prtr.ec.europa.eu").Equals(-1)) return true;
				if (!url.IndexOf("tfs").Equals(-1)) return true;
				if (!url.IndexOf("imvr.uni-koeln.de").Equals(-1)) return true;
				if (!url.IndexOf("bib-info.de").Equals(-1)) return true;
				if (!url.IndexOf("ebay").Equals(-1)) return true;
				if (!url.IndexOf("moodle.jade-hs.de").Equals(-1)) return true;
				if (!url.IndexOf("asana.com").Equals(-1)) return true;
				if (!url.IndexOf("citaviweb").Equals(-1)) return true;
				if (!url.IndexOf("garmin.com").Equals(-1)) return true;
				if (!url.IndexOf("postfinance").Equals(-1)) return true;
				if (!url.IndexOf("communicator.strato.de").Equals(-1)) return true;
				
				
				
				if (_blackList == null)
				{
                    // The list is assigned before it is filled, so an error part-way through
                    // leaves a partial list that later calls reuse without reloading.
                    _blackList = new List<string>();
					// Each line of a Blacklist.txt file becomes one pattern; the machine-wide data
					// folder, the user's roaming data folder and the 32-bit Program Files folder
					// are read in that order, and all found files are combined.
					if (File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZenlaNia Software\Garvetro Picker\Blacklist.txt")))
					{
						_blackList.AddRange(File.ReadAllLines(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZenlaNia Software\Garvetro Picker\Blacklist.txt")));
					}
					if (File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ZenlaNia Software\Garvetro Picker\Blacklist.txt")))
					{
						_blackList.AddRange(File.ReadAllLines(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ZenlaNia Software\Garvetro Picker\Blacklist.txt")));
					}
					if (File.Exists(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Internet Explorer\Garvetro Picker\Blacklist.txt")))
					{
						_blackList.AddRange(File.ReadAllLines(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Internet Explorer\Garvetro Picker\Blacklist.txt")));
					}
					
					Microsoft.Win32.RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZenlaNia Software\Garvetro 5\Garvetro Picker\");
					if (reg != null)
					{
					    Object oBla = reg.GetValue("Blacklist");
					    if (oBla != null)
					    {
					        // The registry value holds patterns separated by ';'; empty pieces are
					        // dropped, so "a;;b;" adds "a" and "b".
					        foreach (string bla in oBla.ToString().Split(';'))
					        {
					            if (String.IsNullOrEmpty(bla)) continue;
					            PickerEngine.Trace("Blacklist: " + bla,"SiteIsBlacklisted");
					            _blackList.Add(bla);
					        }
					    }
					}
					
					if (Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Equals(String.Empty) == false)
					{
						// The per-user key is opened read-only and split the same way, without
						// tracing each entry.
						reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\ZenlaNia Software\Garvetro 5\Garvetro Picker\", false);
						if (reg != null)
						{
							Object oBla = reg.GetValue("Blacklist");
							if (oBla != null)
							{
					            foreach (string bla in oBla.ToString().Split(';'))
					            {
					                if (String.IsNullOrEmpty(bla)) continue;                    
					                _blackList.Add(bla);
					            }
							}
						}
					}
				}
				foreach (string item in _blackList)
				{
					string rgxStr = item;                
					if (String.IsNullOrEmpty(rgxStr)) continue;
					// Entries are regular expressions matched case-insensitively anywhere in the
					// URL, so "example.com" also matches "exampleXcom"; an entry that is not a
					// valid pattern throws, ending the scan with false.
					if (Regex.IsMatch(url, rgxStr, RegexOptions.IgnoreCase)) return true;
				}				
			}
			catch(Exception ex)
			{                
				PickerEngine.Trace(ex,"SiteIsBlacklisted");
			}
			return false;			
		}		
	}
}
