using System.Collections.Generic;
using System;

/// <summary>
/// Helper classes for scores.
/// </summary>
public class SelsarenScoreInfo{
	#region member variables

	public string	scoreType;
	public string	playerId;
	public float	score;
	public float	topScore;
	public DateTime	performedAt;
	public string	appData;

	#endregion //member variables
}

/// <summary>
/// Scores request filter.
/// </summary>
public class SelsarenScoresRequestFilter{
	#region member variables

	public List<string>			playerIds;
	public List<string> 		scoreTypes;
	public List<string>			scoreTypesLike;
	public bool					searchGlobalTopScoresOnly;

	#endregion //member variables

	//////////////////////////////////////////////////////////////////////
	#region public methods

	public void SetScoreTypes(List<string> scoreTypes){
		this.scoreTypes = scoreTypes;
	}

	public void SetPlayerIds(List<string> playerIds){
		this.playerIds = playerIds;
	}

	/// <summary>
	/// Adds a constraint which score type field should be like VALUE% / %VALUE% / VALUE%%
	/// So you can provide a complete like statement with or without position of the wildcard % as one string to this function.
	/// IN MySQL: The "%" wildcard matches any number of characters, even zero characters, while "_" matches
	/// exactly one character. To test for literal instances of a wildcard character preceded it by the escape
	/// character. If you use ESCAPE + ';, the MySQL parser will interpret this as a literal string "'"
	/// and it will expect you to supply the closing quote. Consequently, ESCAPE + ';' will not work. However,
	/// you can specify another escape character, such as ESCAPE '@', which does work.
	/// </summary>
	/// <param name="likeString">Like string.</param>
	public void AddScoreTypeLikeConstraint(string likeString){
		if(scoreTypesLike == null){
			scoreTypesLike = new List<string>();
		}
		scoreTypesLike.Add(likeString);
	}

	/// <summary>
	/// All scores of the same score type will be handled as a one common score table and filtered/sorted
	/// according to the other filter criteria. You can add multiple score types at once.
	/// </summary>
	/// <param name="scoreType">Score type.</param>
	public void AddScoreTypeConstraint(string scoreType){
		if( scoreTypes == null ){
			scoreTypes = new List<string>();
		}
		scoreTypes.Add(scoreType);
	}

	/// <summary>
	/// Searches score of the player with playerId only. Multiple playerIds may be passed at once.
	/// </summary>
	/// <param name="playerId">Player ID.</param>
	public void AddPlayerIdConstraint(string playerId){
		if( playerIds == null ){
			playerIds = new List<string>();
		}
		playerIds.Add(playerId);
	}
	
	#endregion //public methods
}
