/*
 * Lets event handlers test whether an incoming event table carries the code they handle. Each
 * check parses the value stored under RequestManager.KEY_CODE into the enum, by name or number,
 * and compares it with the expected code.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Network manager for handling network events. 
/// </summary>
public class NetworkManager: MonoBehaviour {

    public bool CheckCustomRequestCode(CustomRequest customCode, Hashtable evData)
    {
        // Enum.Parse throws when the stored value matches no CustomRequest member, and a missing
        // key makes ToString fail on null, so callers must pass tables that carry a valid code.
        CustomRequest code = (CustomRequest)Enum.Parse(typeof(CustomRequest), evData[RequestManager.KEY_CODE].ToString());

        if (code != customCode)
            return false;

        // Matches for DataSync and HeroMove skip the log line; every other matched request code is
        // logged.
        if (code != CustomRequest.DataSync && code != CustomRequest.HeroMove)
            Debug.Log(Time.realtimeSinceStartup + " Event code recevied. Receive : " + code + " , handle : " + customCode);

        return true;
    }


    public bool CheckCustomResponseCode(CustomResponse customCode, Hashtable evData)
    {
        CustomResponse code = (CustomResponse)Enum.Parse(typeof(CustomResponse), evData[RequestManager.KEY_CODE].ToString());

        if( code != customCode)
            return false;

        Debug.Log(Time.realtimeSinceStartup + " Event code recevied. Receive : " + code + " , handle : " + customCode);

        return true;
    }


}
