/// <summary>
/// Plain holder for one score target: its point threshold, its kind, and the name shown in popup
/// texts.
/// </summary>
public class ScoreTarget
{
    public int targetScore;
    public TargetType targetType;
    public string targetName;

    public ScoreTarget(int score, TargetType type, string name)
    {
        targetScore = score;
        targetType = type;
        targetName = name;
    }

    public enum TargetType { GetMedal, BeatFriend, BeatOwnScore, BeatGlobalEntry };
}
