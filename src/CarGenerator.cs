/*
 * Keeps a pool of prebuilt vehicles and seeds them onto registered tile sets. Awake counts the
 * children of carObjs by type into the static max_ fields and puts each vehicle in the free list.
 * addTileSet starts self-repeating seedTileCar loops for a tile; each loop picks a weighted type,
 * takes a matching car through getFreeCar and gives it a path. ieUpdate drives every car in use,
 * and removeCar returns one and lowers its tile's count, mirroring the increment in getFreeCar.
 */
using UnityEngine;
using System.Collections;

public class CarGenerator : MonoBehaviour
{
	/// <summary>
	/// The car category covers regular, mini and van vehicles, and tank covers both light and heavy
	/// tanks.
	/// </summary>
	public enum e_seedType
	{
		car,
		truck,
		cop,
		military,
		tank,
	}
	
	
	public GameObject		carObjs;
	public static CarGenerator instance = null;
	ArrayList				m_tiles = new ArrayList();
	public ArrayList		m_carsUse = new ArrayList();
	ArrayList				m_carsFree = new ArrayList();
	
	/// <summary>
	/// Totals of pooled vehicles per category, summed in Awake. Being static, they add to whatever
	/// earlier Awake calls left.
	/// </summary>
	[HideInInspector]public static int max_cars=0,
					     max_trucks=0,
					     max_carsCop=0,
					     max_carsMilitary=0,
					     max_tanks=0;
	
	
	void Awake()
	{
		instance = this;
		
		// collect instanced cars
		for(int i=0; i<carObjs.transform.childCount; i++)
		{
			Transform ch = carObjs.transform.GetChild(i);
			CmpVehicle veh = ch.GetComponent<CmpVehicle>();
			if(veh != null)
			{
				// Regular cars, minis and vans all count as plain cars.
				if(veh.type == CmpVehicle.e_type.regular)
					max_cars++;
				else if(veh.type == CmpVehicle.e_type.mini)
					max_cars++;
				else if(veh.type == CmpVehicle.e_type.van)
					max_cars++;
				
				else if(veh.type == CmpVehicle.e_type.cop)
					max_carsCop++;
				else if(veh.type == CmpVehicle.e_type.military)
					max_carsMilitary++;
				else if(veh.type == CmpVehicle.e_type.truck)
					max_trucks++;
				else if(veh.type == CmpVehicle.e_type.tankLight)
					max_tanks++;
				else if(veh.type == CmpVehicle.e_type.tankHeavy)
					max_tanks++;
				
				m_carsFree.Add(veh);
			}
		}
		
		StartCoroutine(ieUpdate());
	}
	
	public static void EXIT()
	{
		instance.StopCoroutine("ieUpdate");
		instance.StopAllCoroutines();
	}
	
	/// <summary>
	/// Calls update on each car in use every 0.01 seconds while the game is not paused.
	/// </summary>
	private IEnumerator ieUpdate()
	{
		const float TIME = 0.01f;
		
		while(true)
		{
			if(!Constants.pause)
			{
				for(int i=0; i<m_carsUse.Count; i++)
				{
					CmpVehicle car = (CmpVehicle)m_carsUse[i];
					car.update();
				}
			}
			
			yield return new WaitForSeconds(TIME);
		}
	}
	
	public static void addTileSet(CmpTileSet tileSet)
	{
		instance.m_tiles.Add(tileSet);
		
		// Number of parallel seeding loops for the tile: spawnFrequency 0.5 gives floor(3.5) = 3.
		// Tiles without car nodes start none.
		int seedNum = (int)(0 + Mathf.Floor(tileSet.spawnFrequency * 7));
		
		// add cars
		if(tileSet.hasNodesCars)
		{
			for(int i=0; i<seedNum; i++)
				instance.StartCoroutine(instance.seedTileCar(tileSet, true));
		}
	}
	
	public static void removeTileSet(CmpTileSet tileSet)
	{
		if(instance.m_tiles.IndexOf(tileSet) != -1)
			instance.m_tiles.RemoveAt(instance.m_tiles.IndexOf(tileSet));
	}
	
	/// <summary>
	/// A loop ends once the tile is removed or has no car nodes, because it then neither seeds nor
	/// reschedules.
	/// </summary>
	private IEnumerator seedTileCar(CmpTileSet tileSet, bool continueSeeding)
	{
		if(m_tiles.IndexOf(tileSet) != -1 && tileSet.hasNodesCars)
		{
			int max = tileSet.max_cars + tileSet.max_carsCop + tileSet.max_tanks + tileSet.max_carsMilitary + tileSet.max_trucks;
			int num = tileSet.num_cars + tileSet.num_carsCop + tileSet.num_tanks + tileSet.num_carsMilitary + tileSet.num_trucks;
			
			// add cars
			if(max > num)
			{
				// consider adding cars
				ArrayList considerTypes = new ArrayList();
				
				// consider type
				if(tileSet.max_cars > tileSet.num_cars)
				for(int i=0; i<8; i++)
					considerTypes.Add(e_seedType.car);
				
				if(tileSet.max_carsCop > tileSet.num_carsCop)
				for(int i=0; i<3; i++)
					considerTypes.Add(e_seedType.cop);
				
				if(tileSet.max_trucks > tileSet.num_trucks)
				for(int i=0; i<4; i++)
					considerTypes.Add(e_seedType.truck);
				
				if(tileSet.max_carsMilitary > tileSet.num_carsMilitary)
				for(int i=0; i<1; i++)
					considerTypes.Add(e_seedType.military);
				
				if(tileSet.max_tanks > tileSet.num_tanks)
				for(int i=0; i<1; i++)
					considerTypes.Add(e_seedType.tank);
				
				if(considerTypes.Count > 0)
				{
					// Each type below its tile limit is entered a weighted number of times: car 8,
					// truck 4, cop 3, military and tank 1. With all five open, a car is picked 8
					// times in 17.
					e_seedType finPick = (e_seedType)considerTypes[UnityEngine.Random.Range(0,considerTypes.Count)];
					
					CmpVehicle car = getFreeCar(finPick, tileSet); 
					if(car != null)
					{
						// An empty path sends the car straight back through removeCar, which also
						// undoes the count getFreeCar added.
						Vector2[] path = tileSet.getCarPath();
						if(path.Length > 0)
						{
							car.reset();
							car.initPath(tileSet,path);
						}
						else
						{
							// failed to find path: the car goes back and the tile's count comes down
							removeCar(car, tileSet);
						}
					}
				}
			}
			
			if(continueSeeding)
			{
				// Lower spawnFrequency means longer waits. At 0.5, waitA is 3 and waitB is 5, so
				// the int Random.Range waits 3 or 4 seconds. At 1.0 the wait is exactly 1 second;
				// at 0 it is 6 to 8.
				int waitA = (int)(1f + Mathf.Floor((1f-tileSet.spawnFrequency)*5f));
				int waitB = waitA + (int)(1f + Mathf.Floor((1f-tileSet.spawnFrequency)*2f));
				yield return new WaitForSeconds(Random.Range(waitA,waitB));
				instance.StartCoroutine(instance.seedTileCar(tileSet, true));
			}
		}
	}
	
	/// <summary>
	/// Picks a random free vehicle of the category and raises the tile's count for it. Returns null
	/// when no free vehicle qualifies.
	/// </summary>
	private CmpVehicle getFreeCar(e_seedType type, CmpTileSet tileId)
	{
		if(m_carsFree.Count > 0)
		{
			CmpVehicle c;
			
			// choose random car
			ArrayList consider = new ArrayList();
			for(int i=0; i<m_carsFree.Count; i++)
			{
				c = (CmpVehicle)m_carsFree[i];
				
				if(type == e_seedType.car)
				{
					if(c.type == CmpVehicle.e_type.regular || 
					   c.type == CmpVehicle.e_type.mini ||
					   c.type == CmpVehicle.e_type.van)
					{
						consider.Add(c);
						continue;
					}
				}
				
				if(type == e_seedType.cop &&
				   c.type == CmpVehicle.e_type.cop)
					consider.Add(c);
				else if(type == e_seedType.truck &&
						c.type == CmpVehicle.e_type.truck)
				{
					// Trucks carrying cops are allowed only on tiles with more than two cop
					// slots. Heavy tanks are allowed only where max_tanks is over 3.
					if(c.HumansType == CmpHuman.e_type.cop)
					{
						if(tileId.max_carsCop > 2)
							consider.Add(c);
					}
					else 
						consider.Add(c);
				}
				else if(type == e_seedType.military &&
						c.type == CmpVehicle.e_type.military)
					consider.Add(c);
				else if(type == e_seedType.tank &&
						c.type == CmpVehicle.e_type.tankLight)
					consider.Add(c);
				else if(type == e_seedType.tank &&
					c.type == CmpVehicle.e_type.tankHeavy &&
					tileId.max_tanks > 3)				
					consider.Add(c);
			}
			
			if(consider.Count > 0)
			{
				c = (CmpVehicle)consider[Random.Range(0, consider.Count)];
			
				m_carsFree.Remove(c);
				m_carsUse.Add(c);
				
				if(type == e_seedType.car) tileId.num_cars++;
				else if(type == e_seedType.cop) tileId.num_carsCop++;
				else if(type == e_seedType.military) tileId.num_carsMilitary++;
				else if(type == e_seedType.tank) tileId.num_tanks++;
				else if(type == e_seedType.truck) tileId.num_trucks++;
				
				return c;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Only a car found in the used list is returned, and counts never drop below zero. tileId
	/// should be the tile the car was seeded on, since that tile's counter is the one lowered.
	/// </summary>
	public static void removeCar(CmpVehicle car, CmpTileSet tileId)
	{
		int index = instance.m_carsUse.IndexOf(car);
		if(index != -1)
		{
			instance.m_carsUse.RemoveAt(index);
			instance.m_carsFree.Add(car);
			
			CmpVehicle.e_type type = car.type;
			if(type == CmpVehicle.e_type.regular ||
			   type == CmpVehicle.e_type.mini ||
			   type == CmpVehicle.e_type.van)
				tileId.num_cars = Mathf.Max(0, tileId.num_cars-1);
			
			else if(type == CmpVehicle.e_type.cop)
				tileId.num_carsCop = Mathf.Max(0, tileId.num_carsCop-1);
			else if(type == CmpVehicle.e_type.military)
				tileId.num_carsMilitary = Mathf.Max(0, tileId.num_carsMilitary-1);
			else if(type == CmpVehicle.e_type.tankLight)
				tileId.num_tanks = Mathf.Max(0, tileId.num_tanks-1);
			else if(type == CmpVehicle.e_type.tankHeavy)
				tileId.num_tanks = Mathf.Max(0, tileId.num_tanks-1);
			else if(type == CmpVehicle.e_type.truck)
				tileId.num_trucks = Mathf.Max(0, tileId.num_trucks-1);
		}
	}
}
