/*
 * Drives a two-page screen of sea-friend icons. Start shows the first page with only the right
 * arrow, then shows or hides every icon according to the saved score of its level. The arrows swap
 * the pages and their own visibility, and the exit button loads the "map" scene. The button
 * handlers are attached only between OnEnable and OnDisable.
 */
using UnityEngine;

public class SavedFishesController : MonoBehaviour {
    public tk2dUIItem ExitButton;
    public tk2dUIItem RightButton;
    public tk2dUIItem LeftButton;
    public GameObject FirstStage;
    public GameObject SecondStage;
    public Transform WindowPoint;
    private Transform _transform;

    void Start()
    {
        AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);

        // The screen always opens on the first page with the left arrow hidden.
        SecondStage.SetActive(false);
        FirstStage.SetActive(true);
        LeftButton.gameObject.SetActive(false);

        _transform = transform;

        EnableIcons();
    }

    private void EnableIcons()
    {
        for (int i = 0; i < Constants.MAX_SEASON_COUNT; ++i)
        {
            // Seasons 0 to 4 each hold four sea friends, icons a1 to e4: "levels" 9, 19, 29 and 39
            // give the ids, and the friends are saved at half of them, levels 4, 9, 14 and 19.
            EnableFish(i, 9);
            EnableFish(i, 19);
            EnableFish(i, 29);
            EnableFish(i, 39);
        }
    }

    private void EnableFish(int season, int level)
    {
        string id = SeafriendType.GetSeafriendId(season, level);
        // Each icon is a child named by its id, searched on the first page and then on the second.
        // The id must exist on one of them, because the result is used without a null check.
        Transform fishTransform = FirstStage.transform.FindChild(id);
        if (fishTransform == null)
        {
            fishTransform = SecondStage.transform.FindChild(id);
        }
        // The icon shows only once the friend's level has a score above zero.
        fishTransform.gameObject.SetActive(UserDataHolder.GetScoreForLevel(season, level / 2) > 0);
    }

    void OnEnable()
    {
        ExitButton.OnClickUIItem += OnExitButtonPressed;
        LeftButton.OnClickUIItem += OnLeftButtonPressed;
        RightButton.OnClickUIItem += OnRightButtonPressed;
    }

    void OnDisable()
    {
        ExitButton.OnClickUIItem -= OnExitButtonPressed;
        LeftButton.OnClickUIItem -= OnLeftButtonPressed;
        RightButton.OnClickUIItem -= OnRightButtonPressed;
    }

    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().LoadSceneAsync("map");
    }

    /// <summary>
    /// Right acts only from the first page, so repeated presses do nothing; Left mirrors this for
    /// the second page.
    /// </summary>
    private void OnRightButtonPressed(tk2dUIItem obj)
    {
        if (FirstStage.activeInHierarchy)
        {
            LeftButton.gameObject.SetActive(true);
            RightButton.gameObject.SetActive(false);
            FirstStage.SetActive(false);
            SecondStage.SetActive(true);
        }
    }

    private void OnLeftButtonPressed(tk2dUIItem obj)
    {
        if (SecondStage.activeInHierarchy)
        {
            LeftButton.gameObject.SetActive(false);
            RightButton.gameObject.SetActive(true);
            FirstStage.SetActive(true);
            SecondStage.SetActive(false); 
        }
    }
}
