/*
 * Holds a player's starting values read from XML text. Load parses the text and copies one element
 * into each field of the nested PlayerData. LoadFromIndex supplies the text of the xml/playerinit
 * resource, and each repeated load overwrites the fields and rebuilds the diver list.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PlayerInitData
{
	public class PlayerData
	{
		public int rank = 0;
		public int ap = 0;

		public int partyCost = 0;
		public int initCardSlotNum = 0;
		public int initCoin = 0;
		public int initGP = 0;
		public int initGem = 0;

		public List<int> diverSets = new List<int>();
	};

	public PlayerData playerData = new PlayerData();

	public PlayerInitData()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Returns the inner text of the first element with this tag anywhere in the document, or "0"
	/// when none exists, so a missing tag reads as zero in getInt.
	/// </summary>
	string getString(XmlDocument doc, string tag)
	{
		XmlNodeList nodeList = doc.GetElementsByTagName(tag);
		foreach (XmlNode currentNode in nodeList)
		{
			return currentNode.InnerText;
		}

		return "0";
	}

	/// <summary>
	/// Throws a FormatException when the element text is not a whole number, for example empty text
	/// or "1.5".
	/// </summary>
	int getInt(XmlDocument doc, string tag)
	{
		return int.Parse(getString(doc, tag));
	}

	public void LoadFromIndex(int index)
	{
		TextAsset mapData = Resources.Load("xml/playerinit") as TextAsset;

		Load(mapData.text);
	}

	public void Load(string text)
	{
		XmlDocument doc = new XmlDocument();
		// With a null resolver, LoadXml does not fetch external DTDs or entities that the text
		// refers to.
		doc.XmlResolver = null;
		doc.LoadXml(text);

		playerData.rank = getInt(doc, "initRank");
		playerData.ap = getInt(doc, "initAP");
		playerData.partyCost = getInt(doc, "initPartyCost");
		playerData.initCardSlotNum = getInt(doc, "initCardSlotNum");
		playerData.initCoin = getInt(doc, "initCoin");
		playerData.initGP = getInt(doc, "initGP");
		playerData.initGem = getInt(doc, "initGem");
		// Cleared first so that a second Load replaces the diver IDs instead of appending to them.
		playerData.diverSets.Clear();

		XmlNodeList nodeList = doc.GetElementsByTagName("diverSet");
		foreach (XmlNode currentNode in nodeList)
		{
			XmlNodeList nodeList2 = currentNode.ChildNodes;
			foreach (XmlNode currentNode2 in nodeList2)
			{
				// Only direct children named diverID count, so
				// <diverSet><diverID>3</diverID><diverID>5</diverID></diverSet> adds 3 and then 5,
				// in document order.
				if (currentNode2.Name == "diverID")
				{
					playerData.diverSets.Add(int.Parse(currentNode2.InnerText));
				}
			}
		}
	}
}
