/*
 * Builds a map from in-app purchase identifiers to store SKUs once, from the "config" text
 * resource, and answers lookups in both directions. The static constructor reads the document's
 * Version text. GetIdentifiers then takes, from every IAPIdentifier element, the child element
 * named by that version as the SKU and the name attribute as the Id. IAPIdentifier compares and
 * hashes by Id alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using UnityEngine;


namespace Evolution.IAP
{
	
	public static class IAPIdentifierDataMapper
	{

		/// <summary>
		/// Maps Id to SKU and is filled only by the static constructor.
		/// </summary>
		static readonly System.Collections.Hashtable _mappingTable; //handling table

        public static List<IAPIdentifier> Identifiers;

        static IAPIdentifierDataMapper()
        {
            Debug.Log("Intitialising IAPData");
            //load .xml-File so replacemnet from inside the editor are possible:
            //http://answers.unity3d.com/questions/487682/reading-textasset-with-txt-extension-from-resource.html
            TextAsset txtAssetXML = (TextAsset)Resources.Load("config", typeof(TextAsset));
            XmlDocument xmlDocDetails = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the config are not
            // fetched.
            xmlDocDetails.XmlResolver = null;
            string docText = GetTextWithoutBOM(txtAssetXML);
            xmlDocDetails.LoadXml(docText);
            string version = GetVersionFromConfig(xmlDocDetails);
            Debug.Log("Version: "+version);
            _mappingTable = new System.Collections.Hashtable();
            Identifiers = GetIdentifiers(version, xmlDocDetails);
            foreach (var iapIdentifier in Identifiers)
            {
                Debug.Log("Id: "+iapIdentifier);
                // A repeated Id overwrites the earlier SKU.
                _mappingTable[iapIdentifier.Id] = iapIdentifier.Sku;
            }
        }

        public static List<IAPIdentifier> GetIdentifiers(string Version, XmlDocument document)
        {
            XPathNavigator navigator = document.CreateNavigator();

            XPathExpression expression = navigator.Compile("//IAPIdentifier");
            XPathNodeIterator nodes = navigator.Select(expression);
            Debug.Log("Identifiers: "+nodes.Count);
            var IAPIdentifierList = new List<IAPIdentifier>();
            while(nodes.MoveNext())
            {
                // The version string is used as a relative XPath, so with version "A" the element
                // <IAPIdentifier name="gold"><A>sku1</A></IAPIdentifier> yields Id "gold" and Sku
                // "sku1"; an element without that child is skipped with a warning.
                XPathNavigator node = nodes.Current.SelectSingleNode(Version);
                if(node == null)
                {
                    
                    Debug.LogWarning("No IAP-Identifier was found for Item in Version: "+Version);
                    continue;
                }

                // Every field of the local struct is assigned before it is added, which C#
                // requires for a struct variable created without new.
                IAPIdentifier identifier;
                identifier.Sku = node.Value;
                identifier.Id = nodes.Current.GetAttribute("name", "");
                IAPIdentifierList.Add(identifier);

            }
            return IAPIdentifierList;
        }

        public static string GetTextWithoutBOM(TextAsset textAsset)
        {
            var memoryStream = new MemoryStream(textAsset.bytes);
            // The reader detects the encoding from a byte order mark and leaves the mark out of
            // the returned text, so LoadXml sees only the document.
            var sr = new StreamReader(memoryStream, true);
            var cont = sr.ReadToEnd();
            sr.Close();
            memoryStream.Close();
            return cont;
        }

        private static string GetVersionFromConfig(XmlDocument document)
        {
            XPathNavigator navigator = document.CreateNavigator();

            navigator.MoveToRoot();
            XPathNavigator node = navigator.SelectSingleNode("//Version");
            string result = node.Value;
            return result == null ? "No Valid Version" : result;
        }

        //returns all identifier allocated in the editor and read from .xml
        public static string[] allProductAvailableIdentifier()
		{
			// Null only if the table is missing; otherwise the SKUs come in the Hashtable's
			// unspecified order.
			string[] mappingvalues = null;
			if(_mappingTable != null)
			{
				mappingvalues = new string[_mappingTable.Count];
				_mappingTable.Values.CopyTo(mappingvalues, 0);
			}
			return mappingvalues;
		}

		//maps internal identifer to the productkey of the SKU (store key)
		public static string stringIdentifierFromIAPIdentifier (IAPIdentifier theIAPIdentifier)
		{
			string returnString = "";
			if(_mappingTable != null)
			{
				// An unknown Id gives null, since the Hashtable indexer returns null for a missing
				// key; the empty string remains only when there is no table.
				returnString =  (string)_mappingTable[theIAPIdentifier.Id];
			}
			else
			{
				Debug.Log("No MappingTableFound in IAPIdentifier");
			}
			return returnString;
		}

        //returns IAPIdentifier based on productKey from SKU
        public static IAPIdentifier identifierFromProductKey (string productIdentifierToSearch)
		{
			IAPIdentifier toReturn = new IAPIdentifier {Id = "Unspecified"};
            // Every entry is checked, so when several Ids share one SKU the one enumerated last
            // wins; with no match the result has Id "Unspecified" and a null Sku.
            foreach (System.Collections.DictionaryEntry entry in _mappingTable)
			{
				string key = (string)entry.Key;
				string value = (string)entry.Value;
				
				if(String.Equals(value, productIdentifierToSearch, StringComparison.Ordinal))
				{
                    toReturn = new IAPIdentifier{Id = key, Sku =  value};
				}
			}
			return toReturn;
		}
	}

	/// <summary>
	/// Equality, == and the hash code use Id only, so two identifiers with different SKUs are
	/// equal.
	/// </summary>
	[Serializable]
	public struct IAPIdentifier : IEquatable<IAPIdentifier>
	{

        public string Id;

        public string Sku;

        public static bool operator ==(IAPIdentifier x, IAPIdentifier y)
        {
            return x.Id == y.Id;
        }

        public static bool operator !=(IAPIdentifier x, IAPIdentifier y)
        {
            return !(x == y);
        }

        public bool Equals(IAPIdentifier other)
        {
            return Id == other.Id;
        }

        public override string ToString()
        {
            return Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public static IAPIdentifier Unspecified = new IAPIdentifier {Id = "Unsepcified"};
	}
}
