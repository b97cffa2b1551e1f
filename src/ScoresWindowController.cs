/*
 * Drives a score window that shows one of three high-score lists for the current phase and level,
 * or shows a Facebook prompt when the level is locked by the lite version. UpdateWindow runs on
 * each enable and picks the starting list from the login state. The toggle methods step
 * shownHighScoreListNum forward or back. AnimatedSetHighscoreList then slides the window aside,
 * swaps the content through SetHighscoreList, and slides it back.
 */
using System.Collections;
using UnityEngine;

public class ScoresWindowController : WindowController
{
    public MenuHighScoreList highScoreList;
    public GameObject inviteFriendsButton;
    public GameObject loginFacebookButton;
    public GameObject nextHighScoreListButton;
    public GameObject prevHighScoreListButton;

    public tk2dTextMesh headerText;
    public tk2dTextMesh loginFacebookInfoText;
    public tk2dTextMesh inviteFriendsInfoText;

    /// <summary>
    /// Index of the list now shown: 0 is own best scores, 1 is friends, 2 is weekly world top. The
    /// toggles add or subtract one from it.
    /// </summary>
    private int shownHighScoreListNum;

    public void UpdateWindow()
    {
        // Locked levels show no list at all, only an invite or login prompt, so both arrows are
        // hidden to stop paging.
        if (GameManager.Instance.IsCurrentLevelLockedByLiteVersion())
        {
            nextHighScoreListButton.SetActive(false);
            prevHighScoreListButton.SetActive(false);

            headerText.text = "More Free Levels";
            headerText.Commit();

            highScoreList.gameObject.SetActive(false);
            loginFacebookInfoText.gameObject.SetActive(false);
            inviteFriendsInfoText.gameObject.SetActive(true);

            if (GameManager.Instance.IsPlayerLoggedInFB())
            {
                inviteFriendsButton.SetActive(true);
                loginFacebookButton.SetActive(false);
            }
            else
            {
                inviteFriendsButton.SetActive(false);
                loginFacebookButton.SetActive(true);
            }

        }
        else
        {
            inviteFriendsInfoText.gameObject.SetActive(false);
            nextHighScoreListButton.SetActive(true);
            prevHighScoreListButton.SetActive(true);

            // Logged-in players start on the friends list and others on their own scores.
            if (GameManager.Instance.IsPlayerLoggedInFB())
                SetHighscoreList(1);
            else
                SetHighscoreList(0);
        }
    }

    void OnEnable()
    {
        UpdateWindow();
    }

    /// <summary>
    /// Builds the one-based level prefix for headers; phase 0 and level 2 give "1.3 - ".
    /// </summary>
    string HeaderBeginning()
    {
        var gameManager = GameManager.Instance;

        return (gameManager.GetCurrentPhaseNumber() + 1) + "." + (gameManager.GetCurrentLevelNumber() + 1) + " - ";
    }

    void SetHighscoreList(int num)
    {
        // Wraps in both directions. Stepping back from 0 passes -1, which is mapped to 2 here.
        // Stepping forward from 2 passes 3, which the modulo below turns into 0.
        if (num == -1)
            num = 2;

        var showNum = num % 3;

        var gameManager = GameManager.Instance;
        HighScoreList list = gameManager.GetPlayersHighScoreList(gameManager.GetCurrentPhaseNumber(), gameManager.GetCurrentLevelNumber());
        HighScoreList friendList = gameManager.GetFriendHighScoreList(gameManager.GetCurrentPhaseNumber(), gameManager.GetCurrentLevelNumber());
        HighScoreList globalList = gameManager.GetGlobalHighScoreList(gameManager.GetCurrentPhaseNumber(), gameManager.GetCurrentLevelNumber());

        // Resets the shared widgets to a list-showing state, so each branch below only switches on
        // what it needs.
        inviteFriendsButton.SetActive(false);
        loginFacebookButton.SetActive(false);
        loginFacebookInfoText.gameObject.SetActive(false);
        highScoreList.gameObject.SetActive(true);

        // Both branches set the same header; without a login the list is replaced by the login
        // text and button.
        if (showNum == 2)
        {
            if (gameManager.IsPlayerLoggedInFB())
            {
                headerText.text = HeaderBeginning() + "Weekly World Top";
                headerText.Commit();
                highScoreList.SetEntries(globalList);
                shownHighScoreListNum = 2;
            }
            else
            {
                headerText.text = HeaderBeginning() + "Weekly World Top";
                headerText.Commit();
                loginFacebookInfoText.gameObject.SetActive(true);
                highScoreList.gameObject.SetActive(false);
                loginFacebookButton.gameObject.SetActive(true);
                shownHighScoreListNum = 2;
            }
        }

        if (showNum == 1)
        {
            headerText.text = HeaderBeginning() + "Friends Top";
            headerText.Commit();

            if (GameManager.Instance.IsPlayerLoggedInFB())
            {
                highScoreList.SetEntries(friendList);
                inviteFriendsButton.SetActive(true);

            }
            else
            {
                loginFacebookInfoText.gameObject.SetActive(true);
                highScoreList.gameObject.SetActive(false);
                loginFacebookButton.gameObject.SetActive(true);
            }

            shownHighScoreListNum = 1;
        }

        if (showNum == 0)
        {
            headerText.text = HeaderBeginning() + "My Best Scores";
            headerText.Commit();

            highScoreList.SetEntries(list);
            shownHighScoreListNum = 0;

            bool showingFbLoginButton = true;

            // The login button appears on the own-scores page only for logged-out players past the
            // first phase. The info text joins it only when there are no own scores to show.
            if (showingFbLoginButton && !GameManager.Instance.IsPlayerLoggedInFB() && GameManager.Instance.GetCurrentPhaseNumber() > 0)
            {
                loginFacebookButton.gameObject.SetActive(true);

                if (list.Count == 0)
                    loginFacebookInfoText.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Slides the window 20 units left and waits the full animation time, so the 0.66-scaled move
    /// has finished. It changes the content while the window is moved aside, then moves it back to
    /// activatedTargetPosition.
    /// </summary>
    public IEnumerator AnimatedSetHighscoreList(int num)
    {
        var target = transform.localPosition;
        target.x -= 20f;
        StartCoroutine(MoveWindow(transform.localPosition, target, true, moveAnimationTime * 0.66f, true));
        yield return new WaitForSeconds(moveAnimationTime);

        // For a locked level no list is loaded; the invite button replaces the login button only
        // once the player is logged in.
        if (GameManager.Instance.IsCurrentLevelLockedByLiteVersion())
        {
            if (GameManager.Instance.IsPlayerLoggedInFB())
            {
                loginFacebookButton.SetActive(false);
                inviteFriendsButton.SetActive(true);
            }
        }
        else
        {
            SetHighscoreList(num);
        }
        StartCoroutine(MoveWindow(transform.localPosition, activatedTargetPosition, true, moveAnimationTime * 0.66f, true));
    }

    void ToggleHighscoreListForward()
    {
        StartCoroutine(AnimatedSetHighscoreList(shownHighScoreListNum + 1));
    }
    void ToggleHighscoreListBackward()
    {
        StartCoroutine(AnimatedSetHighscoreList(shownHighScoreListNum - 1));
    }
}
