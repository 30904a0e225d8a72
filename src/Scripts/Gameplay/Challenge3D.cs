/*
 * Shows one selectable challenge entry: its playable and locked state, its medal and its
 * highlight. Initialize hooks the toggle, stores the challenge and its selection callback, and
 * shows the saved ranking only when it is above None. SetState activates exactly one of three
 * containers and allows clicks only when the entry is both playable and unlocked. Switching the
 * toggle on reports this entry through the callback, and the highlight follows the toggle both
 * ways.
 */
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Gameplay
{
public class Challenge3D : MonoBehaviour
{
    public Toggle Toggle { get { return toggle; } }
    public Challenge Data { get { return challenge; } }

    [SerializeField] GameObject 
        unplayableContainer, lockedContainer, unlockedContainer;
    [SerializeField] GameObject[] rankingMedals;
    [SerializeField] GameObject highlight;


    [SerializeField] Toggle toggle;

    Challenge challenge;
    System.Action<Challenge3D> onPresetSelected;

    public void Initialize(Challenge challenge, ChallengeEntryData challengeData, System.Action<Challenge3D> onPresetSelected)
    {
        toggle.onValueChanged.AddListener(OnToggleValueChange);
        this.challenge = challenge;
        this.onPresetSelected = onPresetSelected;

        // Missing entry data, or a ranking of None or lower, falls back to no medal and a
        // highscore of 0.
        if (challengeData != null && challengeData.ranking > MapRanking.None)
        {
            SetRanking(challengeData.ranking);
            SetHighscore(challengeData.highscore);
        }
        else
        {
            SetRanking(MapRanking.None);
            SetHighscore(0);
        }
    }
    public void SetState(bool playable = true, bool unlocked = true)
    {
        unplayableContainer.SetActive(!playable);
        // When not playable, only the unplayable container shows. When playable but locked, the
        // locked container shows. When playable and unlocked, the unlocked container shows and the
        // toggle becomes clickable.
        lockedContainer.SetActive(playable && !unlocked);
        unlockedContainer.SetActive(playable && unlocked);
        toggle.interactable = playable && unlocked;
    }
    public void SetRanking(MapRanking mapRanking)
    {
        for (int i = 0; i < rankingMedals.Length; i++)
        {
            // Medal i is active only when i equals the ranking's integer value, so at most one
            // medal shows. A value outside the array shows none.
            rankingMedals[i].SetActive(i == ((int)mapRanking));
        }
    }
    public void SetHighscore(int highscore)
    {
    }
    protected void OnToggleValueChange(bool toggled)
    {
        // Only switching on notifies the callback. Switching off just hides the highlight.
        if (toggled)
            onPresetSelected?.Invoke(this);

        highlight.SetActive(toggled);
    }
}
}
