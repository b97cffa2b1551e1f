// Stands in for the Facebook SDK: sign-in is not rebuilt; the user and friends come from a JSON file whose path is a setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

public class FBFriend {
	public string id, name;
	public bool installed;
}

public class FBResult {
	public string Error;	// null on success
	public string Text;
	public List<FBFriend> Friends;
	public string RequestId;
	public string[] To;
}

/// File format: {"user":{"id":"100","name":"Alice"},"friends":[{"id":"200","name":"Bob","installed":true}, ...]}
public static class FB {
	public static string settingsPath = Environment.GetEnvironmentVariable("FACEBOOK_STANDIN_FILE");
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string UserName { get; private set; }
	static int requestCounter;

	/// <summary>
	/// This stub logs in at once, with no dialog, from the file at settingsPath, and calls back
	/// synchronously; the Facebook SDK asks the user to sign in and answers later.
	/// </summary>
	public static void Login(Action<FBResult> callback) {
		FBResult result = new FBResult();
		Logout();
		try {
			using (JsonDocument doc = ReadFile()) {
				JsonElement user;
				string id = null;
				if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("user", out user)) {
					id = Str(user, "id");
					if (!string.IsNullOrEmpty(id)) {
						IsLoggedIn = true; UserId = id; UserName = Str(user, "name") ?? "";
						result.Text = user.GetRawText();
					}
				}
				if (!IsLoggedIn) result.Error = "FB::Login - no user id in '" + settingsPath + "'";
			}
		} catch (Exception e) { result.Error = "FB::Login - " + e.Message; }
		if (callback != null) callback(result);
	}

	public static void Logout() {
		IsLoggedIn = false; UserId = null; UserName = null;
	}

	public static void GetFriends(Action<FBResult> callback) {
		FBResult result = new FBResult();
		if (!IsLoggedIn) result.Error = "FB::GetFriends - not logged in";
		else try {
			using (JsonDocument doc = ReadFile()) {
				result.Friends = new List<FBFriend>();
				JsonElement friends;
				if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("friends", out friends) && friends.ValueKind == JsonValueKind.Array) {
					foreach (JsonElement f in friends.EnumerateArray()) {
						JsonElement installed;
						bool isInstalled = f.ValueKind == JsonValueKind.Object && f.TryGetProperty("installed", out installed) && installed.ValueKind == JsonValueKind.True;
						string id = Str(f, "id");
						if (!string.IsNullOrEmpty(id)) result.Friends.Add(new FBFriend { id = id, name = Str(f, "name") ?? "", installed = isInstalled });
					}
				}
			}
		} catch (Exception e) { result.Friends = null; result.Error = "FB::GetFriends - " + e.Message; }
		if (callback != null) callback(result);
	}

	/// <summary>
	/// No request dialog is shown and nothing is sent: this stub returns "req" plus a counter and
	/// echoes the recipients, unlike the SDK's interactive request.
	/// </summary>
	public static void AppRequest(string message, string[] to, Action<FBResult> callback) {
		FBResult result = new FBResult();
		if (!IsLoggedIn) result.Error = "FB::AppRequest - not logged in";
		else { result.RequestId = "req" + (++requestCounter); result.To = to ?? new string[0]; }
		if (callback != null) callback(result);
	}

	static JsonDocument ReadFile() {
		if (string.IsNullOrEmpty(settingsPath)) throw new InvalidOperationException("no file set (FB.settingsPath / FACEBOOK_STANDIN_FILE)");
		if (!File.Exists(settingsPath)) throw new FileNotFoundException("no file '" + settingsPath + "'");
		return JsonDocument.Parse(File.ReadAllText(settingsPath));
	}

	static string Str(JsonElement m, string name) {
		JsonElement v;
		if (m.ValueKind != JsonValueKind.Object || !m.TryGetProperty(name, out v)) return null;
		if (v.ValueKind == JsonValueKind.String) return v.GetString();
		return v.ValueKind == JsonValueKind.Number ? v.GetRawText() : null;
	}
}
