/*
 * Holds one friend's id, display name and app-installed flag, plus a string map the constructor
 * leaves unset.
 */
using System.Collections.Generic;

public class FacebookFriendInfo 
{
	public string id;
	public string name;
	public bool appInstalled;
	public Dictionary<string, string> other;
    
    public FacebookFriendInfo(string id, string name, bool appInstalled)
    {
        this.id = id;
        this.name = name;
        this.appInstalled = appInstalled;
    }
}
