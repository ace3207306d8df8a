/*
 * Chooses which special offer, if any, to show and keeps the offer state in player prefs. Callers
 * queue candidate types with PrepareAction. ReleaseAction then checks each candidate against
 * purchase flags, level progress and the time since the last purchase, returns one and empties the
 * queue. Init loads the saved data and must run before any check, and the data is written back
 * whenever the game counter or purchases change. A separate game counter, reset by
 * ConusmeShowAction, reports when enough games have passed.
 */
using LanteDor;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class OffersController : MonoBehaviour
{
    /// <summary>
    /// Hours that must pass after the last recorded purchase before the half-price or double offer
    /// can be chosen.
    /// </summary>
    private const int ACTION_HOURS = 120;
    private const int ACTION_GAME_COUNT = 3;

    private WindowsController _windowsController;
    private SocialWorker _socialWorker;

    /// <summary>
    /// Null until Init runs; every Check method and WriteCurrentData use it.
    /// </summary>
    private TellaVio.OffersdataModel _data;

    private List<TellaVio.OfferType> _candidates;

    public void Init()
    {
        _windowsController = AppController.GetInstance().WindowsController;
        _socialWorker = AppController.GetInstance().SocialWorker;

        _data = PlayerPrefsSaver.ReadActionsData();
    }

    public void Reset()
    {
        if (_candidates == null)
        {
            _candidates = new List<TellaVio.OfferType>();
        }
        else
        {
            _candidates.Clear();
        }
    }

    public void PrepareAction(TellaVio.OfferType type)
    {
        if(_candidates == null)
        {
            _candidates = new List<TellaVio.OfferType>();
        }

        // Duplicates are ignored, so each type is checked once per ReleaseAction.
        if (!_candidates.Contains(type))
        {
            _candidates.Add(type);
        }
    }

    public TellaVio.OfferType ReleaseAction()
    {
        TellaVio.OfferType result = TellaVio.OfferType.None;

        if (_candidates == null)
        {
            _candidates = new List<TellaVio.OfferType>();
        }

        bool isTransactionTimeReady = CheckTransactionTimeReady();
        // Every candidate is checked and a later passing one overwrites an earlier result; with
        // Novice then Double both passing, Double is returned.
        foreach (TellaVio.OfferType type in _candidates)
        {
            switch (type)
            {
                case TellaVio.OfferType.Novice:
                {
                    if (CheckNoviceAction())
                    {
                        result = TellaVio.OfferType.Novice;
                    }
                    break;
                }
                case TellaVio.OfferType.HalfPrice:
                {
                    if (CheckHalfAction() && isTransactionTimeReady)
                    {
                        result = TellaVio.OfferType.HalfPrice;                        
                    }
                    break;
                }
                case TellaVio.OfferType.Double:
                {
                    if (CheckDoubleAction() && isTransactionTimeReady)
                    {
                        result = TellaVio.OfferType.Double;                        
                    }
                    break;
                }
            }
        }

        // The candidates are cleared even when nothing qualifies, so each round of PrepareAction
        // calls is used once.
        _candidates.Clear();
        return result;
    }

    private bool CheckNoviceAction()
    {
        // Novice needs the first offer not yet bought, while half-price needs it bought, so the
        // two never both pass.
        if (!_data.IsFirstActionPurchased)
        {
            // All three offer checks also require IsLevelPassed(0, 7).
            if (CheckLevel(0, 7))
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckHalfAction()
    {
        if (_data.IsFirstActionPurchased)
        {
            if (CheckLevel(0, 7))
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckDoubleAction()
    {
        if (_data.IsSecondActionPurchased)
        {
            if (CheckLevel(0, 7))
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckTransactionTimeReady()
    {
        // A missing or unparsable time counts as ready; only a parsed time within 120 hours
        // blocks. Example: a purchase 100 hours ago gives false, and one 121 hours ago gives true.
        if (!String.IsNullOrEmpty(_data.PrevTransactionTime))
        {
            DateTime dt = DateTime.Now;
            if (DateTime.TryParseExact(_data.PrevTransactionTime, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
            {
                if ((DateTime.Now - dt).TotalHours > ACTION_HOURS)
                {
                    return true;
                } 
                return false;               
            }
            return true;
        }
        return true;
    }

    public void WriteCurrentData()
    {
        PlayerPrefsSaver.WriteActionsData(_data);
    }

    private bool IsLogined()
    {
        return _socialWorker.IsLogined();
    }

    private bool CheckLevel(int season, int level)
    {
        return UserDataHolder.IsLevelPassed(season, level);
    }

    public bool CheckGamesCountAndIncrese()
    {        
        // Counter values 0 and 1 go up to 1 and 2 and return false; at 2 it stays put and returns
        // true on every call until ConusmeShowAction resets it.
        if(_data.GameCounter < ACTION_GAME_COUNT - 1)
        {
            _data.GameCounter++;
            Debug.Log("CheckGamesCountAndIncrese: " + _data.GameCounter);
            WriteCurrentData();
            return false;
        }

        Debug.Log("CheckGamesCountAndIncrese: third game");
        WriteCurrentData();
        return true;
    }

    public void ConusmeShowAction()
    {
        _data.GameCounter = 0;
        WriteCurrentData();
    }

    public void ReportPurchase(PurchaseType type, float price)
    {
        // Every purchase type updates the total and the time, so any purchase restarts the
        // 120-hour wait; only Action1 and Action2 set offer flags.
        _data.TotalPurchased += price;
        // Stored as text in the invariant culture and read back with the same pattern in
        // CheckTransactionTimeReady.
        _data.PrevTransactionTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
        if (type == PurchaseType.Action1)
        {
            _data.IsFirstActionPurchased = true;
        }        
        else if (type == PurchaseType.Action2)
        {
            _data.IsSecondActionPurchased = true;  
        }
        WriteCurrentData();
    }
}
