using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System.Text;
using System;
using System.Security.Cryptography;
using System.Globalization;

/// <summary>
/// API to save and load scores with the scores server endpoint.
/// All API calls are asynchronous due to their nature of having to find a score table in a specific game, in a specific game version
/// and sort the scores based on either the local, or the global top score depending on the parameters given.
/// Therefore to enable the game to do something as soon as the result is available and the WWW requests are no longer in the loading state,
/// the API functions will return a SelsarenScoresRequest object, where you have to attach via StartCoroutine() again the waiting behaviour.
/// After the waiting behaviour has resumed and the WWW request is finished, you can call GetWWWRequest() to access the
/// UnityEngine.WWW object or something like GetScores() to access a list of SelsarenScoreInfo objects low level access.
/// </summary>
public class SelsarenScoresApi : Singleton<SelsarenScoresApi>{
	#region member variables

	/// <summary>
	/// Must be non-empty; UpdateScore, UpdateScores and GetScores return null without it.
	/// </summary>
	public string			appVersion;		/// game version for distinguishing score table in the server
	public string			serverEndPoint = "http://www.scoreserver.example/scores.php";
	public string			appKey = string.Empty;	/// for sha checksums
	public string			appId = string.Empty;	/// to distinguish score data between games

	#endregion //member variables

	/// <summary>
	/// Make sure we have a valid setup of appKey and appId because they are essential for communication with the game servers
	/// </summary>
	void Start(){
		// These checks only log; the component keeps running.
		if(string.IsNullOrEmpty(appKey)){
			Debug.LogError("SelsarenScoresApi::Start - App Key not set! It is required for SHA checksum calculations. Scores API won't work.");
		}
		if(string.IsNullOrEmpty(appId)){
			Debug.LogError("SelsarenScoresApi::Start - App Id not set! Scores API won't work.");
		}
	}

	/// <summary>
	/// Sends a new personal score, for the future best local score calculations to the server. The new score will be
	/// saved only, if it replaces a score for the same scoreType, playerId and appVersion or there was no old score at all.
	/// Else you should probably just send a SelsarenScoresUpdateRequest to update the existing score.
	/// </summary>
	/// <param name="scoreType">type of score e.g. best time for competing and beating others</param>
	/// <param name="playerId">the id of the player who gained the score</param>
	/// <param name="score">score to be submitted</param>
	/// <param name="appData">optional app data to be saved with the score</param>
	/// <returns>SelsarenScoresUpdateRequest, to handle the scores data server side</returns>
	public SelsarenScoresUpdateRequest UpdateScore(string scoreType, string playerId, float score, string appData){
		if( string.IsNullOrEmpty(appId) ){
			Debug.LogError("SelsarenScoresApi::UpdateScore - App Id not set! Scores won't work.");
			return null;
		}
		if( string.IsNullOrEmpty( appVersion ) ){
			Debug.LogError("SelsarenScoresApi::UpdateScore - App Version not set! Scores won't work.");
			return null;
		}
		if( string.IsNullOrEmpty( playerId ) ){
			Debug.LogError("SelsarenScoresApi::UpdateScore - Empty player id was supplied.");
			return null;
		}

		// Creating the request object sends it immediately; callers only wait on it.
		SelsarenScoresUpdateRequest request = new SelsarenScoresUpdateRequest(scoreType, playerId, score, appData);

		return request;
	}

	/// <summary>
	/// Sends new personal scores for the future best local score calculations to the server. New scores will be
	/// saved only, if they replace a score for the same scoreType, playerId and appVersion or there was no old scores at all.
	/// Else you should probably just send a SelsarenScoresUpdateRequest to update the existing scores.
	/// </summary>
	/// <param name="scores">The scores to be submitted.</param>
	/// <returns>SelsarenScoresUpdateRequest, to handle storing the scores server side</returns>
	public SelsarenScoresUpdateRequest UpdateScores(List<SelsarenScoreInfo> scores){
		if( string.IsNullOrEmpty(appId) ){
			Debug.LogError("SelsarenScoresApi::UpdateScores - App Id not set! Scores won't work.");
			return null;
		}
		if( string.IsNullOrEmpty( appVersion ) ){
			Debug.LogError("SelsarenScoresApi::UpdateScores - App Version not set! Scores won't work.");
			return null;
		}
		// An empty list is rejected here, before any request object is built.
		if( scores == null || scores.Count == 0 ){
			Debug.LogError("SelsarenScoresApi::UpdateScores - Parameter scores was null or empty.");
			return null;
		}

		SelsarenScoresUpdateRequest request = new SelsarenScoresUpdateRequest(scores);
		
		return request;
	}

	/// <summary>
	/// Gets scores from the server. Fetch filters may be provided to search only a constrained part
	/// of all decisive scores available. Multiple filters connected by OR, constraints within one filter connected by AND.
	/// For detailed information about valid filter settings see SelsarenScoresRequestFilter.
	/// </summary>
	/// <param name="filters">Filters specifying the search criteria of the fetched score data.</param>
	/// <returns>SelsarenScoresFetchRequest, to handle the fetched data</returns>
	public SelsarenScoresFetchRequest GetScores(List<SelsarenScoresRequestFilter> filters){
		if( string.IsNullOrEmpty(appId) ){
			Debug.LogError("SelsarenScoresApi::GetScores - App Id not set! Scores won't work.");
			return null;
		}
		if( string.IsNullOrEmpty( appVersion ) ){
			Debug.LogError("SelsarenScoresApi::GetScores - App Version not set! Scores won't work.");
			return null;
		}

		SelsarenScoresFetchRequest request = new SelsarenScoresFetchRequest(filters);

		return request;
	}

	public static string sha1(string source)
	{
		ASCIIEncoding enc = new ASCIIEncoding();
		SHA1 sha = new SHA1CryptoServiceProvider();
		byte[] hash = sha.ComputeHash(enc.GetBytes(source));
		// Removing the dashes from BitConverter output and lowercasing gives the same 40-character
		// hex as SaveLoad.sha1.
		string base16hash = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
		
		return base16hash;
	}
}

/// <summary>
/// Base class for all requests. Stores and returns the result as a UnityEngine.WWW object.
/// Derive from this class to define the type of request performed.
/// </summary>
public class SelsarenScoresRequest{
	#region member variables

	/// <summary>
	/// Null until a derived constructor assigns it; GetWWWRequest returns it as is.
	/// </summary>
	protected WWW			request;

	#endregion //member variables

	//////////////////////////////////////////////////////////////////////
	#region public methods

	/// <summary>
	/// Gets the WWW request. If you originally have passed a continuous WWW request
	/// to this request object, call this function to get the WWW object result of your request.
	/// </summary>
	/// <returns>The WWW request.</returns>
	public WWW GetWWWRequest(){
		return request;
	}

	#endregion //public methods
}

/// <summary>
/// SelsarenScoresRequest for submitting scores.
/// </summary>
public class SelsarenScoresUpdateRequest : SelsarenScoresRequest{
	/// <summary>
	/// Wraps one score; topScore and performedAt are not set here and keep their SelsarenScoreInfo
	/// defaults.
	/// </summary>
	public SelsarenScoresUpdateRequest(string scoreType, string playerId, float score, string appData)
	{
		List<SelsarenScoreInfo> scores = new List<SelsarenScoreInfo>();
		
		SelsarenScoreInfo newScore = new SelsarenScoreInfo();
		newScore.scoreType = scoreType;
		newScore.playerId = playerId;
		newScore.score = score;
		newScore.appData = appData;
		
		scores.Add(newScore);

		// Endpoint, id, key and version are read from the singleton when the request is built;
		// later changes do not affect requests already created.
		SelsarenScoresApi apiInstance = Singleton<SelsarenScoresApi>.Instance;
		SetRequest(apiInstance.serverEndPoint, apiInstance.appId, apiInstance.appKey, apiInstance.appVersion, scores);
	}
	
	public SelsarenScoresUpdateRequest(List<SelsarenScoreInfo> scores)
	{
		SelsarenScoresApi apiInstance = Singleton<SelsarenScoresApi>.Instance;
		SetRequest(apiInstance.serverEndPoint, apiInstance.appId, apiInstance.appKey, apiInstance.appVersion, scores);
	}

	//////////////////////////////////////////////////////////////////////
	#region private methods

	/// <summary>
	/// Sets the request details with all given parameters.
	/// </summary>
	/// <param name="serverEndPoint">Server end point.</param>
	/// <param name="appId">App identifier.</param>
	/// <param name="appKey">App key for checksum calculations.</param>
	/// <param name="appVersion">App version.</param>
	/// <param name="scores">Scores to be transmitted.</param>
	private void SetRequest(string serverEndPoint, string appId, string appKey, string appVersion, List<SelsarenScoreInfo> scores){
		// now create the message body in the format needed by the server, we work with a list of maps here
		// @see scores.php and @see SelsarenScoreInfo for details
		string apiCall = serverEndPoint + "?gid=" + appId + "&ver=" + appVersion + "&action=update";
		List<object> bulkScores = new List<object>();
		foreach(SelsarenScoreInfo scoreInfo in scores){
			Dictionary<string, string> scoreInfoMap = new Dictionary<string, string>();
			scoreInfoMap["sct"] = scoreInfo.scoreType;
			scoreInfoMap["pid"] = scoreInfo.playerId;
			// A score with both score and topScore at zero is logged and its map is never added,
			// so the posted list can be shorter than scores, or empty. Nonzero values are sent; a
			// zero one is left out rather than sent as 0.
			if(scoreInfo.score == 0 && scoreInfo.topScore == 0){
				Debug.LogError("SelsarenScoresApi::SetRequest - score and topScore were both zero for SelsarenScoreInfo identified by score type: " + scoreInfo.scoreType + " and player id " + scoreInfo.playerId + ". Skipping sending this score.");
			}else{
				if(scoreInfo.score != 0){
					// Invariant culture keeps a dot as the decimal separator, e.g. 12.5 and never
					// "12,5".
					scoreInfoMap["s"] = scoreInfo.score.ToString(CultureInfo.InvariantCulture);
				}
				if(scoreInfo.topScore != 0){
					scoreInfoMap["ts"] = scoreInfo.topScore.ToString(CultureInfo.InvariantCulture);
				}
				if(!string.IsNullOrEmpty(scoreInfo.appData)){
					scoreInfoMap["d"] = scoreInfo.appData;
				}
				// Sent as yyyy-MM-ddTHH:mm:ss with a T, while fetch results are parsed with a
				// space between date and time.
				scoreInfoMap["pt"] = string.Format("{0:s}", scoreInfo.performedAt);
				bulkScores.Add(scoreInfoMap);
			}
		}
		string fields = Json.Serialize(bulkScores);

		// Post the URL to the site and create a response object to store the result.
		WWWForm form = new WWWForm();
		form.AddField("scores", fields);

		// generate checksum with key and fields
		string checkSum = SelsarenScoresApi.sha1(appKey + ":" + fields);
		form.AddField("scs", checkSum);

		// Passing a form makes this a POST; gid, ver and action travel in the query string.
		// Creating the WWW starts the transfer at once.
		request = new WWW(apiCall, form);
	}

	#endregion //private methods
}

/// <summary>
/// SelsarenScoresRequest for fetching scores.
/// </summary>
public class SelsarenScoresFetchRequest : SelsarenScoresRequest{
	#region public methods

	/// <summary>
	/// Constructor to send the request.
	/// </summary>
	/// <param name="fetchFilters">fetch filters</param>
	public SelsarenScoresFetchRequest(List<SelsarenScoresRequestFilter> fetchFilters){
		// Create a form object for sending high score data to the server
		// @see scores.php and @see SelsarenScoresRequestFilter for details
		SelsarenScoresApi apiInstance = Singleton<SelsarenScoresApi>.Instance;
		string apiCall = apiInstance.serverEndPoint + "?gid=" + apiInstance.appId + "&ver=" + apiInstance.appVersion + "&action=fetch";
		List<object> filters = new List<object>();
		
		// now create the message body in the format needed by the server, we work with a list of maps here
		foreach(SelsarenScoresRequestFilter constraint in fetchFilters ?? new List<SelsarenScoresRequestFilter>()){
			Dictionary<string, string> filterMap = new Dictionary<string, string>();
			if(constraint.scoreTypes != null && constraint.scoreTypes.Count > 0){
				// Values are comma-joined, so a single id or type must not itself contain a comma,
				// or it cannot be told apart from two.
				filterMap["scts"] = string.Join(",", constraint.scoreTypes.ToArray());
			}
			if(constraint.playerIds != null && constraint.playerIds.Count > 0){
				filterMap["pids"] = string.Join(",", constraint.playerIds.ToArray());
			}
			if(constraint.searchGlobalTopScoresOnly){
				filterMap["top"] = "true";
			}
			if(constraint.scoreTypesLike != null && constraint.scoreTypesLike.Count > 0){
				filterMap["sct_likes"] = string.Join(",", constraint.scoreTypesLike.ToArray());
			}
			filters.Add(filterMap);
		}
		string fields = Json.Serialize(filters);

		// Post the URL to the site and create a response object to store the result.
		WWWForm form = new WWWForm();
		form.AddField("filters", fields);

		// generate checksum with key and fields
		string checkSum = SelsarenScoresApi.sha1(apiInstance.appKey + ":" + fields);
		form.AddField("fcs", checkSum);

		request = new WWW(apiCall, form);
	}

	/// <summary>
	/// Gets the WWW request result as a list of SelsarenScoreInfo objects. If the request
	/// was ignored due to captcha or flooding, returns null. Use SelsarenScoresFetchRequest.IsRequestIgnored() to
	/// test if the request was ignored and SelsarenScoresFetchRequest.GetServerIgnoreMessage() to find out why.
	/// </summary>
	/// <returns>The scores.</returns>
	public List<SelsarenScoreInfo> GetScores(){
		if(request == null){
			Debug.LogError( "SelsarenScoresFetchRequest::GetScores - www request is null." );
			return null;
		}
		// The error is checked before text, so a failed request never gets its body parsed.
		if( !string.IsNullOrEmpty(request.error) ){
			Debug.LogWarning( "SelsarenScoresFetchRequest::GetScores - www request reports error '" + request.error + "'." );
			return null;
		}

		string requestString = request.text;
		if(string.IsNullOrEmpty(requestString)){
			return null;
		}
		if(IsRequestIgnored()){
			return null;
		}
		
		// A response that is valid JSON but not an array gives null here, the same result as a
		// failure.
		List<object> list = Json.Deserialize(requestString) as List<object>;
		if(list == null){
			return null;
		}
		
		// convert JSON objects to SelsarenScoreInfo objects
		List<SelsarenScoreInfo> highscores = new List<SelsarenScoreInfo>();
		// An empty array gives an empty list rather than null, so callers can tell "no scores"
		// apart from a failed request.
		if (list.Count == 0){
			return highscores;
		}
		// Starts at -1 so the increment at the top yields 0 for the first element and stays
		// correct after each continue.
		int jsonObjectCounter = -1;
		foreach (object obj in list){
			jsonObjectCounter++;
			// Every array element must be a JSON object, or this cast throws.
			Dictionary<string, object> dict = (Dictionary<string, object >) obj;
			
			object objScoreType = null;		// score type
			object objPlayerId = null;		// player id
			object objScore = null;			// score
			object objPerformedAt = null;	// timestamp
			object objJsonSuffix = null;	// data suffix
			
			float finalScore = 0;
			DateTime performedAtDate;
			
			// Throw error on any missing JSON data
			bool found = dict.TryGetValue("sct",                    out objScoreType);
			if(!found){
				Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + jsonObjectCounter + " misses element sct (score type). JSON Response: " + requestString);
				continue;
			}
			
			found = dict.TryGetValue("pid",                    		out objPlayerId);
			if(!found){
				Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + jsonObjectCounter + " misses element pid (player id). JSON Response: " + requestString);
				continue;
			}
			
			found = dict.TryGetValue("s", out objScore);
			if(!found){
				Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + jsonObjectCounter + " misses element s (score). JSON Response: " + requestString);
				continue;
			}
			
			found = dict.TryGetValue("pt", out objPerformedAt);
			if(!found){
				Debug.LogError("SelsarenScoresFetchRequest::GetScores - JSON object at index " + jsonObjectCounter + " misses element pt (perform time). JSON Response: " + requestString);
				continue;
			}
			
			// The casts to string require s and pt to arrive as JSON strings; a JSON number does
			// not cast to string.
			found = float.TryParse((string) objScore, NumberStyles.Float, CultureInfo.InvariantCulture, out finalScore);
			if(!found){
				Debug.LogError("SelsarenScoresFetchRequest::GetScores - could not parse float score from s '" + (string) objScore + "' in JSON object at index " + jsonObjectCounter + ". JSON Response: " + requestString);
				continue;
			}
			
			// Only the space-separated form is accepted; any other timestamp layout logs an error
			// and drops that entry.
			found = DateTime.TryParseExact((string) objPerformedAt, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out performedAtDate);
			if(!found){
				Debug.LogError("SelsarenScoresFetchRequest::GetScores - could not parse perform time from pt '" + (string) objPerformedAt + "' in JSON object at index " + jsonObjectCounter + ". JSON Response: " + requestString);
				continue;
			}
			
			// d is optional
			if(dict.ContainsKey("d")){
				found = dict.TryGetValue("d", out objJsonSuffix);
			}
			
			// construct SelsarenScoreInfo object for output
			SelsarenScoreInfo scoreInfo = new SelsarenScoreInfo();
			scoreInfo.scoreType = (string) objScoreType;
			scoreInfo.playerId = (string) objPlayerId;
			scoreInfo.score = finalScore;
			scoreInfo.performedAt = performedAtDate;
			if(objJsonSuffix != null){
				scoreInfo.appData = (string) objJsonSuffix; 
			}
			
			highscores.Add(scoreInfo);
		}
		
		return highscores;
	}

	/// <summary>
	/// Determines whether the request was ignored on the server side due to flooding or captchas.
	/// </summary>
	/// <returns><c>true</c> if this instance is request ignored; otherwise, <c>false</c>.</returns>
	public bool IsRequestIgnored() {
		if(request == null){
			return false;
		}
		string response = request.text;
		if(response == null){
			return false;
		}
		// quick search for our keyword only, if found parse it for validation
		if(response.IndexOf("request_ignored") != -1) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the server ignore message.
	/// </summary>
	/// <returns>The server ignore message.</returns>
	public string GetServerIgnoreMessage() {
		if(!IsRequestIgnored()){
			Debug.LogWarning("SelsarenScoresFetchRequest::GetServerIgnoreMessage - request was not ignored.");
			return null;
		}

		string response = request.text;
		string message = null;

		object objServerIgnoreMessage;
		// Expects an ignored response to be a JSON object holding the request_ignored key.
		Dictionary<string, object> dictRequestResult = Json.Deserialize(response) as Dictionary<string, object>;
		bool found = dictRequestResult.TryGetValue("request_ignored", out objServerIgnoreMessage);
		if(!found){
			Debug.LogError("SelsarenScoresFetchRequest::GetServerIgnoreMessage - response misses element request_ignored. JSON Response: " + response);
			return null;
		}
		
		message = (string) objServerIgnoreMessage;
		return message;
	}

	#endregion //public methods
}
