using Parse;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = System.Random;
using System.Linq;
using System.IO;

/// <summary>
/// Draws each next zone from per-type pools and schedules item spawn times for a round.
/// </summary>
public class ZoneGenerator : MonoBehaviour
{
	private static readonly System.Random rand = new System.Random();
	
	// Zone difficulty levels
	
	private enum ZoneDifficulty
	{
		Blank = 0,
		Coin = 1,
		Fun = 2,
		Easy = 10,
		Medium = 11,
		Hard = 12
	};
	
	Dictionary<int, List<Zone>> allZones;
	/// <summary>
	/// Zones are drawn without replacement; a type's pool refills from allZones when it runs dry.
	/// </summary>
	Dictionary<int, List<Zone>> remainingZones;
	
	// Callbacks
	public Action DidLoadZonesFromServer;
	public Action DidFailToLoadZonesFromServer;
	
	// Spawn times for special items
	List<float> ragSpawnTimes;
	List<float> blueOrbSpawnTimes;
	
	// Last type of zone
	Zone.ZoneType lastZoneType;
	
	// Time of the last background change
	float lastChangeBackgroundTime = 0f;
	
	public Zone FirstZone { get; private set; }
	
	public bool HasZones()
	{
		return allZones != null && allZones.Keys.Count > 0;
	}
	
	// Serialization stuffs
	
	static string ZonesFilePath()
	{
		return Application.persistentDataPath + "/zones.dat";
	}
	
	private void SaveZones()
	{
		// The write order must match LoadZonesFromDisk and ReadZone exactly: type count, then for
		// each type its key, zone count and zones.
		using (BinaryWriter writer = new BinaryWriter(File.Create(ZonesFilePath())))
		{
			writer.Write(allZones.Count);
			foreach (KeyValuePair<int, List<Zone>> entry in allZones)
			{
				writer.Write(entry.Key);
				writer.Write(entry.Value.Count);
				foreach (Zone zone in entry.Value)
				{
					WriteZone(writer, zone);
				}
			}
		}
		// The sync time is stamped only after the file is fully written, and the loader uses it to
		// expire the cache.
		Storage.SetZonesSyncTimeToNow();
	}
	
	public void LoadZonesFromDisk()
	{
		if(File.Exists(ZonesFilePath()))
		{
			double timeSinceSync = TimeManager.SecondsSinceEpoch() - Storage.GetZonesSyncTime();
			// 18 hours is 64800 seconds. An older cache is ignored and allZones stays as it was.
			double eighteenHours = 60 * 60 * 18;
			if (timeSinceSync > eighteenHours)
			{
				return;
			}
			// A truncated file throws EndOfStreamException, which is an IOException. allZones is
			// assigned only after a complete read, so a failed read changes nothing.
			try
			{
				using (BinaryReader reader = new BinaryReader(File.Open(ZonesFilePath(), FileMode.Open)))
				{
					Dictionary<int, List<Zone>> zones = new Dictionary<int, List<Zone>>();
					int typeCount = reader.ReadInt32();
					for (int i = 0; i < typeCount; i++)
					{
						int zoneType = reader.ReadInt32();
						int zoneCount = reader.ReadInt32();
						List<Zone> typeZones = new List<Zone>();
						for (int j = 0; j < zoneCount; j++)
						{
							typeZones.Add(ReadZone(reader));
						}
						zones[zoneType] = typeZones;
					}
					allZones = zones;
				}
			}
			catch (IOException)
			{
				// Unreadable file: zones stay unloaded
			}
		}
	}
	
	static void WriteZone(BinaryWriter writer, Zone zone)
	{
		// BinaryWriter cannot write a null string, so a presence flag comes before id.
		writer.Write(zone.id != null);
		if (zone.id != null)
		{
			writer.Write(zone.id);
		}
		writer.Write(zone.zoneType);
		if (zone.layout == null)
		{
			// A count of -1 marks a null list, keeping it distinct from an empty one; the readers
			// map any negative count back to null.
			writer.Write(-1);
		}
		else
		{
			writer.Write(zone.layout.Count);
			foreach (List<int> row in zone.layout)
			{
				WriteInts(writer, row);
			}
		}
		WriteInts(writer, zone.control);
	}
	
	static Zone ReadZone(BinaryReader reader)
	{
		Zone zone = new Zone();
		if (reader.ReadBoolean())
		{
			zone.id = reader.ReadString();
		}
		zone.zoneType = reader.ReadInt32();
		int rows = reader.ReadInt32();
		if (rows >= 0)
		{
			zone.layout = new List<List<int>>();
			for (int i = 0; i < rows; i++)
			{
				zone.layout.Add(ReadInts(reader));
			}
		}
		zone.control = ReadInts(reader);
		return zone;
	}
	
	static void WriteInts(BinaryWriter writer, List<int> values)
	{
		if (values == null)
		{
			writer.Write(-1);
			return;
		}
		writer.Write(values.Count);
		foreach (int value in values)
		{
			writer.Write(value);
		}
	}
	
	static List<int> ReadInts(BinaryReader reader)
	{
		int count = reader.ReadInt32();
		if (count < 0)
		{
			return null;
		}
		List<int> values = new List<int>();
		for (int i = 0; i < count; i++)
		{
			values.Add(reader.ReadInt32());
		}
		return values;
	}
	
	public bool MakeZoneLoadFailFromServer()
	{
		return false;
	}
	
	// Async method for loading Parse zones, calls delegate handlers above depending on result
	
	public void LoadZonesFromServer()
	{
		Handheld.StartActivityIndicator();
		// The callback runs on the main thread inside the coroutine, so Unity calls are allowed
		// there.
		StartCoroutine(FindZonesAsync(delegate(IEnumerable<ParseObject> objects) 
		{ 
			Handheld.StopActivityIndicator();
			
			if (objects != null && !MakeZoneLoadFailFromServer())
			{
				// allZones is replaced only on success, so a failed fetch keeps the zones it had.
				allZones = new Dictionary<int, List<Zone>>();
				foreach (ParseObject zoneObject in objects)
				{
					Zone zone = new Zone(zoneObject);
					if (!allZones.ContainsKey(zone.zoneType))
					{
						allZones[zone.zoneType] = new List<Zone>();
					}
					List<Zone> typeZones = allZones[zone.zoneType];
					typeZones.Add(zone);
				}
				// An empty result still counts as success and overwrites the cache with no zones.
				SaveZones();
				if (DidLoadZonesFromServer != null) DidLoadZonesFromServer();
			}
			else
			{
				if (DidFailToLoadZonesFromServer != null) DidFailToLoadZonesFromServer();
			}
		}));
	}
	
	public static IEnumerator FindZonesAsync(Action<IEnumerable<ParseObject>> completion)
	{
		var query = ParseObject.GetQuery("Zone");
		var task = query.FindAsync();
		
		while (!task.IsCompleted) yield return null;
		
		IEnumerable<ParseObject> objects = null;
		
		// A faulted query passes null, which the callback treats as failure.
		if (!task.IsFaulted) objects = task.Result;
		
		completion(objects);
	}
	
	// Helpers
	
	private List<Zone> AllZonesForType(int type)
	{
		List<Zone> zones = allZones[type];
		// Returns a copy so pool removals leave allZones intact; the Zone objects are shared.
		// Throws if the type has no entry.
		return zones.GetRange(0, zones.Count);
	}
	
	// Setup
	
	public void StartGame(Character character)
	{
		// Pools refill at the start of every round, and allZones must already be loaded.
		remainingZones = new Dictionary<int, List<Zone>>();
		foreach (int zoneType in allZones.Keys)
		{
			this.remainingZones[zoneType] = AllZonesForType(zoneType);
		}
		
		ragSpawnTimes = new List<float>();
		blueOrbSpawnTimes = new List<float>();
			
		FirstZone = Zone.GenerateFirstZone(character);
		// The first zone is always Blank, so the next zone is Coin or an enemy zone.
		lastZoneType = (Zone.ZoneType)FirstZone.zoneType;
		// Round time starts again at zero, and so does the time of the last background change.
		lastChangeBackgroundTime = 0f;
		
		GenerateItemSpawnTimes();
	}

	// Generation
	
	private Zone.ZoneType GenerateNextZoneType(float gameTime)
	{
		// Transitions: Blank or Fun goes 50/50 to Coin or enemy; Coin goes 15% to Fun, otherwise
		// enemy; any enemy zone goes to Coin. Two enemy zones are therefore never adjacent.
		Zone.ZoneType type = Zone.ZoneType.Easy;
		switch (lastZoneType)
		{
		case Zone.ZoneType.Blank:
		case Zone.ZoneType.Fun:
			// Either an enemy or a coin zone
			if (rand.Next(100) < 50)
			{
				type = Zone.ZoneType.Coin;
			}
			else
			{
				type = Zone.ZoneType.Enemy;
			}
			break;
		case Zone.ZoneType.Coin:
			// Either an enemy or a fun zone
			if (rand.Next(100) < 15)
			{
				type = Zone.ZoneType.Fun;
			}
			else
			{
				type = Zone.ZoneType.Enemy;
			}
			break;
		case Zone.ZoneType.Easy:
		case Zone.ZoneType.Medium:
		case Zone.ZoneType.Hard:
			// Definitely a coin zone - it's the only thing left
			type = Zone.ZoneType.Coin;
			break;
		}
		
		if (type == Zone.ZoneType.Enemy)
		{
			// We must generate the specific enemy type
			type = GenerateEnemyZoneType(gameTime);
		}
		
		return type;
	} 
	
	// Generates type randomly based on quotient of probabilities
	private Zone.ZoneType GenerateEnemyZoneType(float gameTime) 
	{
		float[] probs = ZoneProbabilitiesAtTime(gameTime);
		// probs sum to 1, so r in [0, 1) picks Easy, Medium or Hard from the cumulative ranges.
		double r = rand.NextDouble();
		Zone.ZoneType type;
		if (r < probs[0])
		{
			type = Zone.ZoneType.Easy;
		}
		else if (r < probs[0] + probs[1])
		{
			type = Zone.ZoneType.Medium;
		}
		else
		{
			type = Zone.ZoneType.Hard;
		}
		return type;
	}
	
	// Gets the remaining zones, filtered by control state
	private List<Zone> GetRemainingZones(Zone.ZoneType type, Character character)
	{
		List<Zone> zones = remainingZones[(int)type];
		if (type == Zone.ZoneType.Easy || type == Zone.ZoneType.Medium || type == Zone.ZoneType.Hard)
		{
			// ToList builds a new filtered list, which is why the removal below targets
			// remainingZones directly.
			zones = (from item in zones
			         where item.control == null || item.control.Count == 0 || item.control.Contains(character.CharacterControlState())
			         select item).ToList();
		}
		return zones;
	}
	
	public Zone GenerateZone(float gameTime, Character character)
	{
		
		// First generate the zone type
		Zone.ZoneType type = GenerateNextZoneType(gameTime);

		// Check if there are any remaining zones of this type
		// Else, just regenerate the list, and sample from that
		List<Zone> remainingZonesOfType = GetRemainingZones(type, character);
		if (remainingZonesOfType.Count == 0)
		{
			// The refill restores the whole type, including zones whose control excludes this
			// state.
			remainingZones[(int)type] = AllZonesForType((int)type);
		}
		// At least one zone of the type must allow the current control state; otherwise this list
		// stays empty and indexing throws.
		remainingZonesOfType = GetRemainingZones(type, character);

		// Now we take a random element of remainingZonesOfType
		Zone returnZone = remainingZonesOfType[rand.Next(0, remainingZonesOfType.Count)];

		// Remove from the remainingZones
		remainingZones[(int)type].Remove(returnZone);

		// Finally set the zone type
		returnZone.zoneType = (int)type;
		
		// Add powerups where necessary
		AddPowerups(returnZone, gameTime);
		
		// Save last zone type
		lastZoneType = type;
		
		if ((gameTime - 40f) > lastChangeBackgroundTime)
		{
			returnZone.ChangeBackgroundAfter = true;
			lastChangeBackgroundTime = gameTime;
		}
		else
		{
			returnZone.ChangeBackgroundAfter = false;
		}
		
		return returnZone;
	}
	
	/// <summary>
	/// A zone gets at most one item, with priority rag, then blue orb, then gem. A due time is
	/// removed only when placement succeeds, so it carries over to the next zone that has a
	/// matching marker.
	/// </summary>
	private void AddPowerups(Zone zone, float gameTime)
	{
		// check: missing or waiting for powerups
		if (ragSpawnTimes.Count > 0 &&
			!StoreManager.HasMaxRags() &&
			gameTime>ragSpawnTimes[0] &&		// passed spawn time
			zone.SetPowerupToRandomSpot(Zone.ZoneTile.RagPossibleLocation))
		{
			ragSpawnTimes.RemoveAt(0);
			return;
		}
		else if (blueOrbSpawnTimes.Count > 0 && 
			gameTime > blueOrbSpawnTimes[0] &&	// passed spawn time
			zone.SetPowerupToRandomSpot(Zone.ZoneTile.BlueOrbPossibleLocation))
		{
			blueOrbSpawnTimes.RemoveAt(0);	
			return;
		}
		// Gem timing uses play time summed across rounds, so the gap set by GemSpawnTime can span
		// rounds.
		float totalGameTime = Storage.GetTotalGameTime() + gameTime;
		float prevGemSpawnTime = Storage.GetGemSpawnGameTime();
		if ((totalGameTime - ParseManager.GemSpawnTime()) > prevGemSpawnTime && 
			zone.SetPowerupToRandomSpot(Zone.ZoneTile.GemPossibleLocation))
		{
			Storage.SetGemSpawnGameTime(totalGameTime);
		}
	}
	
	private void GenerateItemSpawnTimes()
	{
		
		int maxBlueOrbs = 5;
		int numPlayed = Storage.GetNumberOfRoundsPlayed();
		// Neither blue orbs nor rags are scheduled while the round count is 2 or less.
		if (numPlayed <= 2)
		{
			return;
		}
		
		float startTime = 15f;
		// A blue orb in the first zone counts as the first of the five.
		int begin = (FirstZone.Item == Zone.ZoneTile.BlueOrb) ? 1 : 0;
		for (int i = begin; i < maxBlueOrbs; i++)
		{
			// Each window opens 15·i seconds after the previous spawn. For example, i=0 gives
			// 15–29; a spawn at 22 makes i=1 span 37–51. Times only grow, so AddPowerups can check
			// index 0 alone.
			int min = (int)(startTime + 15f*i);
			int max = (int)(startTime + 15f*(i+1));
			int spawn = rand.Next(min, max);
			blueOrbSpawnTimes.Add(spawn);
			startTime = spawn;
		}
		// Rag windows are added in increasing order without overlap, keeping the list ascending;
		// an active RagChance adds three extra windows.
		if (numPlayed >= 5)
		{
			// check to see if there is chance for another rag possibility
			bool hasRagChance = Storage.SecondsRemainingForPowerupType(PowerupType.RagChance) > 0;
			if (hasRagChance)
			{
				ragSpawnTimes.Add(rand.Next(10, 20));
			}
			ragSpawnTimes.Add(rand.Next(30, 60));
			if (hasRagChance)
			{
				ragSpawnTimes.Add(rand.Next(85, 95));
			}
			ragSpawnTimes.Add(rand.Next(120, 180));
			if (hasRagChance)
			{
				ragSpawnTimes.Add(rand.Next(235, 245));
			}
			ragSpawnTimes.Add(rand.Next(300, 540));
		}
	}
	
	// The generation function. 
	
	private float[] ZoneProbabilitiesAtTime(float t)
	{
		
		// Get the parse variables as internal variables for convenience
		float tau = ParseManager.ZonesHalfLife();
		// A positive offset starts every round further along the difficulty curve.
		t += ParseManager.ZonesOffset();
		
		// Normalized probability of each enemy zone type
		float[] probs = new float[3];

		// Each type one by one
		for (int type = 1; type <= 3; type++)
		{	
		
			// First bit of expression: the Heaviside function. Only returns 1 or 0
			float typeFilter = ((2f*t/tau + (1f - t/tau)*(4-type))/6f) > 0f ? 1f : 0f;
			float easyFilter = ((2f*t/tau + (1f - t/tau)*3)/6f) > 0f ? 1f : 0f;
			float mediumFilter = ((2f*t/tau + (1f - t/tau)*2)/6f) > 0f ? 1f : 0f;
			float hardFilter = ((2f*t/tau + (1f - t/tau)*1)/6f) > 0f ? 1f : 0f;
			
			// The weight of type k (1 Easy, 2 Medium, 3 Hard) is (2t/τ + (1 − t/τ)(4 − k))/6,
			// clipped at 0, and is normalized by the sum of all three. At t=0 the probabilities
			// are 1/2, 1/3, 1/6. At t=τ they are 1/3 each. At t=2τ they are 1/6, 1/3, 1/2. From
			// t=3τ, Easy is 0. τ must be nonzero.
			probs[type-1] = ((2f*t/tau + (1f - t/tau)*(4-type))/6f)*typeFilter / (((2f*t/tau + (1f - t/tau)*3)/6f)*easyFilter + 
				((2f*t/tau + (1f - t/tau)*2)/6f)*mediumFilter + ((2f*t/tau + (1f - t/tau)*1)/6f)*hardFilter);
		
		}
		
		return probs;
		
	}
}
