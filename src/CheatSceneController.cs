/*
 * Drives a debug scene whose UI handlers unlock or clear levels through UserDataHolder, show a
 * level refresh status and set analytics status labels. The open handler parses the season and
 * level fields. A server response updates the status text and re-enables the refresh button that
 * RefreshLevels disables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CheatSceneController : MonoBehaviour 
{
    private const string SERVICENAME_KEY = "serviceName";
    private const string METHODNAME_KEY = "methodName";
    private const string PARAMETERS_KEY = "parameters";

    private const string SERVER_ADDRESS = "http://203.0.113.10/dragonTest/Amfphp/";

    public InputField SeasonTextBox;
    public InputField LevelTextBox;
    public ServerConnector ServerConnector;
    public Button RefreshButton;
    public Text StatusText;
    public GameObject OpenedText;

    [SerializeField]
    private Text analyticsStatusText;

    public void OnExitButtonPressed()
    {
        Application.LoadLevel("menu");
    }

    public void OnValueChaned()
    {
        OpenedText.SetActive(false);
    }

    public void OnOpenButtonPressed()
    {
        // TryParse leaves 0 for empty or non-numeric input, so a blank field opens season or level
        // 0.
        var season = 0;
        var level = 0;
        int.TryParse(SeasonTextBox.text, out season);
        int.TryParse(LevelTextBox.text, out level);

        UserDataHolder.Cheat(season, level);
        OpenedText.SetActive(true);
    }

    public void OnCloseAllButtonPressed()
    {
		UserDataHolder.CheatClear();
    }

    public void OnRefreshButtonPressed()
    {
        RefreshLevels();
    }


    public void OnResetPaywallButtonPressed()
    {
        
    }

    private void RefreshLevels()
    {
        RefreshButton.interactable = false;
    }

    /// <summary>
    /// Null or empty data counts as a failure; either way the refresh button becomes interactable
    /// again.
    /// </summary>
    private void OnServerResponce(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            StatusText.text = "Status: Failed";
        }
        else
        {
            StatusText.text = "Status: parsing";
            StartCoroutine(ParseLevels(data));
        }

        RefreshButton.interactable = true;
    }

    /// <summary>
    /// The one-frame wait lets the parsing status show before it is replaced with done.
    /// </summary>
    private IEnumerator ParseLevels(string data)
    {
        yield return null;

        StatusText.text = "Status: done";
    }

    public void StartSession()
    {
        analyticsStatusText.text = "session started";
    }

    public void EndSession()
    {
        analyticsStatusText.text = "session stopped";
    }

    public void SendEvent()
    {
        analyticsStatusText.text = "event sended";
    }

    public void DispatchAnalytics()
    {
        analyticsStatusText.text = "dispatch";
    }
}
