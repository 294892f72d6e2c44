using UnityEngine;

// Public constants shared by client & server 
public class NetworkConfig {
	
	// Custom player properties
	public const string PROPS_PRIORITY = "Priority";	
	
}
