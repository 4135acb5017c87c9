/*
 * Zone holds one section of a level as a grid of integer tile codes (layout, one list per row)
 * plus a zone type, an optional control list and an optional item, built either from a Parse
 * object or by GenerateFirstZone. Static helpers decode the packed tile codes, where a tile's
 * numeric range picks its kind and its lower digits carry parameters such as beam angle and size.
 * Placeholder "possible location" tiles are turned into real items by SetPowerupToRandomSpot and
 * turned back by Reset, so the same zone can be placed again with fresh item spots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;



[Serializable()]
public class Zone
{
	// PersistenceIdentifier
	public string id;
	
	/// <summary>
	/// Kinds are ranges, not single values: any code from 50 to 89 is a beam, 1000 to 1999 a
	/// girlfriend, 2000 to 2999 a lep and 3000 to 3999 a wizard.
	/// </summary>
	public enum ZoneTile
	{
		Nothing = 0,
		Coin = 1,
		BlueOrbPossibleLocation = 2,
		RagPossibleLocation = 3,
		GemPossibleLocation = 4,
		
		Beam = 50,
		Beam45 = 60, 
		Beam90 = 70,
		Beam135 = 80,
		
		BlueOrb = 12,
		Rag = 13,
		Gem = 14,
		
		Girlfriend = 1000,
		Lep = 2000,
		Wizard = 3000,
		ZoneTileMax = 4000
	};
	
	public enum ZoneType
	{
		Blank = 0,
		Coin = 1,
		Fun = 2,
		Easy = 10,
		Medium = 11,
		Hard = 12,
		Enemy = 1000
	};

	/// <summary>
	/// One generator shared by every zone, so repeated calls keep drawing from the same sequence.
	/// </summary>
	private static readonly System.Random rand = new System.Random();

	public int zoneType = 0;
	/// <summary>
	/// Indexed as layout[row][column]; TileAt takes the column first.
	/// </summary>
	public List<List<int>> layout;
	
	public List<int> control;
	
	public static readonly int DefaultBlankZoneWidth = 4;
	public static readonly int DefaultBlankZoneWithItemWidth = 12;
	public static readonly int DefaultZoneHeight = 16;
	
	public Zone.ZoneTile Item { get; private set; }
	public bool ChangeBackgroundAfter { get; set; }
	
	// Tile position
	public float X { get; set; }
	public float Width { get; set; }
	
	/// <summary>
	/// For example X = 10 and Width = 12 give Right = 22.
	/// </summary>
	public float Right { get { return X + Width; } }

	public Zone()
	{
	}
	
	/// <summary>
	/// Rows are copied into new lists, so the zone owns its grid; a missing layout or control field
	/// leaves that member null.
	/// </summary>
	public Zone(Parse.ParseObject o)
	{
		id = o.ObjectId;
		o.TryGetValue("zoneType", out zoneType);
		
		IList<IList<int>> parseLayout;
		o.TryGetValue("layout", out parseLayout);
		IList<int> parseControl;
		o.TryGetValue("control", out parseControl);
		
		if (parseLayout != null)
		{
			layout = new List<List<int>>();
			foreach (IList<int> row in parseLayout)
			{
				layout.Add(new List<int>(row));
			}
		}
		
		if (parseControl != null)
		{
			control = new List<int>(parseControl);
		}
	}

	// Tile positional helpers
	
	public static bool ZoneTileIsCoin(ZoneTile tile)
	{
		return tile == ZoneTile.Coin;
	}
	
	public static bool ZoneTileIsBeam(ZoneTile tile)
	{
		// 62, for instance, counts as a beam, while 90 does not.
		return tile >= ZoneTile.Beam && (int)tile <= 89;
	}
	
	public static float RotationForBeamTile(ZoneTile tile)
	{
		if (!ZoneTileIsBeam(tile))
		{
			return 0f;
		}
		// The tens digit sets the angle: 62 gives 6, then 6 - 5 = 1, so 45 degrees; codes 50 to 59
		// give 0 and 80 to 89 give 135.
		int rotationOffset = (int)tile / 10;
		int dir = (rotationOffset - 5);
		return dir * 45f;
	}
	
	public static float SizeForBeamTile(ZoneTile tile)
	{
		if (!ZoneTileIsBeam(tile))
		{
			return 0f;
		}
		// The units digit sets the size: 62 gives 2 + 1 = 3.
		return (int)tile % 10 + 1;	// between 1-10
	}
	
	public static bool ZoneTileIsBlueOrb(ZoneTile tile)
	{
		return tile == ZoneTile.BlueOrb;
	}
	
	public static bool ZoneTileIsRag(ZoneTile tile)
	{
		return tile == ZoneTile.Rag;
	}
	
	public static bool ZoneTileIsGem(ZoneTile tile)
	{
		return tile == ZoneTile.Gem;
	}

	public static bool ZoneTileIsGirlfriend(ZoneTile tile)
	{
		return tile >= ZoneTile.Girlfriend && tile < ZoneTile.Lep;
	}
	
	public static bool ZoneTileIsLep(ZoneTile tile)
	{
		return tile >= ZoneTile.Lep && tile < ZoneTile.Wizard;
	}
	
	public static bool ZoneTileIsWizard(ZoneTile tile)
	{
		return tile >= ZoneTile.Wizard && tile < ZoneTile.ZoneTileMax;
	}
	
	public static float GetLepBulletSpeedInterval(ZoneTile tile)
	{
		if (!ZoneTileIsLep(tile))
		{
			return 0f;
		}
		
		// The units digit gives the speed: 2034 gives 4, then (4 + 1) / 10 = 0.5.
		float bulletSpeedIndex = (int)tile % 10;
		return (bulletSpeedIndex + 1f) / 10f;
	}
	
	public static float GetLepShootBulletInterval(ZoneTile tile)
	{
		if (!ZoneTileIsLep(tile))
		{
			return 0f;
		}
		
		// The tens and hundreds digits give the interval: 2034 / 10 = 203, then 203 % 100 = 3, so
		// 0.03.
		int shootBulletIndex = (int)tile /10;
		return (shootBulletIndex%100)/100.0f;
	}
	
	// Generates the initial zone of a round
	
	public static Zone GenerateFirstZone(Character character)
	{
		Zone newZone = new Zone();
		newZone.zoneType = (int)ZoneType.Blank;

		int numPlayed = Storage.GetNumberOfRoundsPlayed();
		if (numPlayed <= 1)
		{
			newZone.layout = EmptyLayout(DefaultBlankZoneWidth);
		}
		else
		{
			bool shouldGenerateItem = false;
			Zone.ZoneTile generateItem = Zone.ZoneTile.Nothing;
			// A rag is forced on the fifth round, and on any later round only when a rag chance
			// was just bought and the rag count is not at its maximum.
			if (numPlayed == 5 || (numPlayed >= 5 && Storage.JustBoughtRagChance() && !StoreManager.HasMaxRags()))
			{
				shouldGenerateItem = true;
				generateItem = Zone.ZoneTile.Rag;
			}
			else if (character.CharacterIsNormalOrRag())
			{
				// roughly 4 in 5
				if (rand.Next(0, 100) > 20 || numPlayed == 2)	// always put a blue orb on 2nd
				{
					// Next(0, 100) > 20 holds for 79 of its 100 results.
					shouldGenerateItem = true;
					generateItem = Zone.ZoneTile.BlueOrb;
				}
			}
			
			// This runs whether or not an item was chosen, so a just-bought rag chance affects
			// only this one first zone.
			Storage.ResetJustBoughtRagChance();

			if (shouldGenerateItem)
			{
				newZone.layout = EmptyLayout(DefaultBlankZoneWithItemWidth);
				newZone.Item = generateItem;
				// Column 4 is the first column past a plain blank zone's width, inside the wider
				// 12-column layout.
				newZone.SetTileToRandomPositionInColumn(generateItem, DefaultBlankZoneWidth);
			}
			else
			{
				newZone.layout = EmptyLayout(DefaultBlankZoneWidth);
			}
		}
		return newZone;
	}
	
	void SetTileToRandomPositionInColumn(Zone.ZoneTile tile, int column)
	{
		int rows = layout.Count;
		// The upper bound is exclusive, so with 16 rows the item lands in rows 0 to 14.
		int row = rand.Next(0, rows - 1);
		layout[row][column] = (int)tile;
	}

	/// <summary>
	/// Every row is its own list, and the height is always DefaultZoneHeight whatever the width.
	/// </summary>
	public static List<List<int>> EmptyLayout(int width)
	{
		List<List<int>> zone = new List<List<int>>();
		for (int i = 0; i < DefaultZoneHeight; i++)
		{
			List<int> line = new List<int>();
			line.AddRange(Enumerable.Repeat(0, width));
			zone.Add(line);
		}
		return zone;
	}
	
	static ZoneTile ItemTileForPossible(ZoneTile possible)
	{
		switch(possible)
		{
			case ZoneTile.RagPossibleLocation:
				return ZoneTile.Rag;
			case ZoneTile.BlueOrbPossibleLocation:
				return ZoneTile.BlueOrb;
			case ZoneTile.GemPossibleLocation:
				return ZoneTile.Gem;
			default:
				return ZoneTile.Nothing;
		}
	}

	/// <summary>
	/// Inverse of ItemTileForPossible; Reset uses it to restore placeholders.
	/// </summary>
	static ZoneTile PossibleForItemTile(ZoneTile possible)
	{
		switch(possible)
		{
			case ZoneTile.Rag:
				return ZoneTile.RagPossibleLocation;
			case ZoneTile.BlueOrb:
				return ZoneTile.BlueOrbPossibleLocation;
			case ZoneTile.Gem:
				return ZoneTile.GemPossibleLocation;
			default:
				return ZoneTile.Nothing;
		}
	}


	/// <summary>
	/// Only placeholder tiles are accepted; any other type returns false without touching the grid.
	/// </summary>
	public bool SetPowerupToRandomSpot(Zone.ZoneTile type)
	{
		if (type != Zone.ZoneTile.RagPossibleLocation &&
			type != Zone.ZoneTile.BlueOrbPossibleLocation &&
			type != Zone.ZoneTile.GemPossibleLocation)
		{
			return false;
		}
		
		List<IntPair> indexes = new List<IntPair>();
		
		int rows = layout.Count;
		for (int row = 0; row < rows; row++)
		{
			List<int> currentRow = layout[row];
			for (int column = 0; column < currentRow.Count; column++)
			{
				if (TileAt(column, row) == type)
				{
					indexes.Add(new IntPair(column, row));
				}
			}
		}
		
		int indexesCount = indexes.Count;
		if (indexesCount == 0)
		{
			return false;
		}
		
		// Exactly one matching placeholder is converted: with 3 matches, randomIndex is 0, 1 or 2
		// and the other two stay placeholders.
		int randomIndex = rand.Next(indexesCount);
		for (int i = 0; i < indexesCount; i++)
		{
			IntPair indexPair = indexes[i];
			int column = indexPair.First;
			int row = indexPair.Second;
			if (i == randomIndex)
			{
				layout[row][column] = (int)ItemTileForPossible(type);
			}
		}
		return true;
	}
	
	/// <summary>
	/// Every rag, blue orb or gem becomes its placeholder again, including an item that
	/// GenerateFirstZone placed directly.
	/// </summary>
	public void Reset()
	{
		int rows = layout.Count;
		for (int row = 0; row < rows; row++)
		{
			List<int> currentRow = layout[row];
			for (int column = 0; column < currentRow.Count; column++)
			{
				Zone.ZoneTile type = TileAt(column, row);
				// Set all items back to possibles
				if (type == Zone.ZoneTile.Rag || type == Zone.ZoneTile.BlueOrb || type == Zone.ZoneTile.Gem)
				{
					layout[row][column] = (int)PossibleForItemTile(type);
				}
			}
		}
	}
	
	public Zone.ZoneTile TileAt(int x, int y)
	{
		// Out-of-range coordinates throw from the list indexer.
		return (ZoneTile)this.layout[y][x];
	}
	
	string LayoutString()
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder("\n\nLayout =\n\n");
		foreach (List<int> line in layout)
		{
			foreach (int column in line)
			{
				// Every value, including the last in a row, is followed by ", ".
				builder.Append(column.ToString() + ", ");
			}
			builder.Append("\n");
		}
		builder.Append("\n");
		return builder.ToString();
	}
	
	public override string ToString()
	{
		return "[Zone] zoneType = " + zoneType + LayoutString();
	}
}

/// <summary>
/// SetPowerupToRandomSpot stores a column in First and a row in Second.
/// </summary>
public class IntPair
{
	public IntPair()
	{
	}
	
	public IntPair(int first, int second)
	{
		First = first;
		Second = second;
	}
	
	public int First { get; set; }
	
	public int Second { get; set; }
}
