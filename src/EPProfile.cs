/*
 * Stores one hero's energy state in two stores: level and last-gain time go through the user
 * profile manager's key-value config under keys prefixed with the hero key, while energy goes to
 * PlayerPrefs. Reading or setting EpLevel also loads the energy capacity from the game config, and
 * Energy clamps against that capacity, so the level must be read before energy is used.
 */
using UnityEngine;
using System;

public class EPProfile 
{
	UserProfileManager 	userProfileManager;
	
	int 				epLevel;
	float 				energy;
	int					energyCapacity;
	DateTime			lastGetEPTime;
	
	int					nextEPPointTime;	// record in second
	
	string				heroKey;
	
	public int NextEPPointTime 
	{
		get 
		{
			return nextEPPointTime;
		} 
		set 
		{
			nextEPPointTime = value;
		}
	}
	
	public string HeroKey
	{
		get
		{
			return heroKey;	
		}
	}
	
	public EPProfile(UserProfileManager profileManager, string heroKey)
	{
		userProfileManager = profileManager;
		this.heroKey = heroKey;
		
		// Make sure will init EP capacity when create profile
		int epLevelTemp = EpLevel;
	}
	
	public int EpLevel 
	{
		get 
		{
			// A missing key means level 1, and the capacity is reloaded from the config on every
			// read rather than kept from the first one.
			string result = userProfileManager.GetKeyPairConfig(heroKey + "_epLevel");
			
			if (result != null) 
			{
				epLevel = Int32.Parse(result);
			}
			else 
			{
				epLevel = 1;
			}

			ObjectLevelDefinition epLevelDef = Manager.GameConfig.GetSpecificLevel("epLevel", epLevel);
			energyCapacity = Int32.Parse(epLevelDef.GetAttributeValue("capacity"));
			
			return epLevel;
		} 
		set 
		{
			epLevel = value;
			userProfileManager.AddKeyPairConfig(heroKey + "_epLevel", epLevel.ToString());
			
			ObjectLevelDefinition epLevelDef = Manager.GameConfig.GetSpecificLevel("epLevel", epLevel);
			energyCapacity = Int32.Parse(epLevelDef.GetAttributeValue("capacity"));
		}
	}
	
	public DateTime LastGetEPTime
	{
		get 
		{
			string result = userProfileManager.GetKeyPairConfig(heroKey + "_LastEPPointTime");
			
			// On the first read the current time is saved, so a new hero starts counting from now.
			if (result == null)
			{	
				userProfileManager.AddKeyPairConfig(heroKey + "_LastEPPointTime", DateTime.Now.ToString());
				lastGetEPTime = DateTime.Now;
			}
			else
			{
				lastGetEPTime = Convert.ToDateTime(result);
			}
			
			return lastGetEPTime;
		} 
		set 
		{
			// Only the store is written; the field catches up on the next read.
			userProfileManager.AddKeyPairConfig(heroKey + "_LastEPPointTime", value.ToString());	
		} 
	}
	
	public float Energy
	{
		get 
		{
			if (!PlayerPrefs.HasKey(heroKey + "_Energy"))
			{
				// A hero with no saved energy starts at full capacity.
				energy = energyCapacity;
				PlayerPrefs.SetInt(heroKey + "_Energy", (int) energy);
			}
			
			energy = PlayerPrefs.GetInt(heroKey + "_Energy");
			
			// Clamped to the range 0 to capacity, so with capacity 10 a stored 15 reads as 10.
			energy = Math.Min(energyCapacity, energy);
			energy = Math.Max(0, energy);
			
			return energy;
		} 
		set 
		{
			// The int cast truncates: setting 2.7 stores 2, and setting -3 stores 0.
			energy = Math.Min(energyCapacity, (int) value);
			energy = Math.Max(0, energy);

			PlayerPrefs.SetInt(heroKey + "_Energy", (int) energy);
		}
	}
	
	public int EnergyCapacity
	{
		get 
		{
			return this.energyCapacity;	
		}
	}
}
