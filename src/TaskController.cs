/*
 * Keeps the score, the moves left and the target counts for one level, and decides when the level
 * is won or lost. Init copies the level's targets twice. The Report methods count one copy down at
 * once, and CalculateTask reads it to decide the win. The other copy is counted down only when a
 * flying particle reaches the task panel, so the panel lags the real state. Every report adds
 * points, which resize the progress bar and light the upper stars. Moves are spent in
 * ReportStepStarted and checked in ReportStepFinished, which either finishes a won level through
 * FinalLevel and EndLevel or starts the loss path through TryLoose and the post-level windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskController : MonoBehaviour
{
    private float _lowPanelDeltaY = 66f;
    private TaskData _currentTask;
    /// <summary>
    /// Moves left. Set from the task, lowered by ReportStepStarted and raised when moves are
    /// bought.
    /// </summary>
    private int _steps;
    /// <summary>
    /// Copy of the leftover moves used while the end-of-level play-out runs; ReportStarEmmited
    /// counts it down so the moves label runs out without touching _steps.
    /// </summary>
    private int _fakeSteps;
    /// <summary>
    /// Moves made so far in this level, sent as value2 in every analytics event.
    /// </summary>
    private int _amountMoves;

    private int _points;
    /// <summary>
    /// Working copy of the targets, lowered the moment an item is reported; CalculateTask reads it
    /// to decide the win.
    /// </summary>
    private List<LevelTarget> _taskValues;
    /// <summary>
    /// Second copy shown on the task panel, lowered only when a target particle lands.
    /// </summary>
    private List<LevelTarget> _displayValues;

    public TextMeshController StepsText;
    public tk2dSlicedSprite Progressbar;
    public FieldController FieldController;
    public TextMesh StepsLabel;
    public TextMeshController PointsText;

    public tk2dUIItem LooseButton;

    public tk2dUIItem WinButton;

    private bool _isWin = false;
    private bool _isLoose = false;

    private bool _isTimerStarted = false;

    public GameObject ProgressbarGameObject;
    public Transform LowPanelTrasform;

    public GameObject[] StarsUpper;
    public GameObject NormalLevelProgressBarStars;

    /// <summary>
    /// Leaves one move, so the next started move brings _steps to zero and ReportStepFinished then
    /// takes the loss path.
    /// </summary>
    private void LooseButton_OnClickUIItem(tk2dUIItem obj)
    {
        _steps = 1;
    }

    /// <summary>
    /// Ends the level as a win straight away, skipping the target check, unless input is locked or
    /// the level is already won; _isWin is not set here.
    /// </summary>
    private void WinButton_OnClickUIItem(tk2dUIItem obj)
    {
        if (!FieldController.GetInputLockedState() && !_isWin)
        {
            FinalLevel();
        }
        
    }

    [SerializeField]
    private TaskPanelController _taskPanel;

    public EndMovesEmmiter Emmiter;
    public Transform FieldTaskGUIPoint;

    public TaskParticlesController ParticlesController;

    private int _openedModeInfo;

    private SocialWorker _socialWorker;

    public PostLevelWindowHelper PostLevelHelper;
    private bool _isTaskScoreSoundPlayed = false;
    /// <summary>
    /// Set the first time CalculateTask finds any target at zero, so the completion sound plays
    /// only once.
    /// </summary>
    private bool _isTask1SoundPlayed = false;
    private bool _isTask2SoundPlayed = false;

    public event Action OnLevelWin;
    public event Action OnLevelLoose;

    private bool firstLoose = true;
    /// <summary>
    /// Must run before any report, since it sets _currentTask and builds the target lists that
    /// every report method walks.
    /// </summary>
    public void Init(TaskData task, float scale, float dX, float dY)
    {
      
        UserDataHolder.LastPlayedSeason = AppController.GetInstance().currentSeason;
        // _currentTask is assigned before DetectTask because DetectTask reads the targets from
        // this field, although it takes the move count from the argument.
        _currentTask = task;
        _taskPanel.Init(task);
        DetectTask(task);
        // Runs after DetectTask, because it iterates the _taskValues list that DetectTask creates.
        RefreshTaskTextNow();
        RefreshStarPositions();

        ParticlesController.Init(64, scale, dX, dY);

        if (FieldController.BonusesController.Dragon != null)
        {
            FieldController.BonusesController.Dragon.Init(scale);
        }
        firstLoose = true;
        RefreshStepsText();
        RefreshPointsText();

        // Only PayWall and Normal change the progress-bar stars; any other level type leaves them
        // as they were.
        LevelType levelTypeVersion = AppController.GetInstance().currentLevelVersion;
        if (levelTypeVersion == LevelType.PayWall)
        {
            NormalLevelProgressBarStars.SetActive(false);
        }
        else if (levelTypeVersion == LevelType.Normal)
        {
            NormalLevelProgressBarStars.SetActive(true);
        }

    }

    /// <summary>
    /// Clones every target into both lists, so counting down never changes the TaskData passed in
    /// and the two lists never share entries.
    /// </summary>
    void DetectTask(TaskData task)
    {
        _taskValues = new List<LevelTarget>();
        _displayValues = new List<LevelTarget>();

        _steps = task.Moves;

        foreach (var taskValue in _currentTask.Targets)
        {
            _taskValues.Add(taskValue.Clone());
            _displayValues.Add(taskValue.Clone());
        }
    }

    /// <summary>
    /// Points are chosen in three steps, each overriding the one before: a value by the piece's
    /// super type, then superPoints if positive, then TILE_TARGET_POINTS if the tile counted toward
    /// a target. A cross with simplePoints false gives CROSS_POINTS in the super-type style, but if
    /// it also matched a tile target it scores TILE_TARGET_POINTS instead.
    /// </summary>
    public void ReportTileDestroyed(Fish item, int superPoints,bool simplePoints)
    {
        int points = 0;
        TaskPointsType type = TaskPointsType.Base;
        switch (item.GetSuperType())
        {
           
            case FigureType.Simple:
                points += Constants.TILE_POINTS;
                break;
            case FigureType.LongHorizontal:
            case FigureType.LongVertical:
                type = TaskPointsType.SuperType;
                points += GetPointWithSimple(Constants.LONG_POINTS,simplePoints, ref type);
                break;
            case FigureType.Cross:
                type = TaskPointsType.SuperType;
                points +=GetPointWithSimple(Constants.CROSS_POINTS, simplePoints, ref type);
                break;
            case FigureType.SuperLong:
                type = TaskPointsType.SuperType;
                points += GetPointWithSimple(Constants.SUPER_LONG_POINTS, simplePoints, ref type);
                break;
            case FigureType.DoubleCross:
                type = TaskPointsType.SuperType;
                points += GetPointWithSimple(200, simplePoints, ref type);
                break;
            case FigureType.LongCross:
                type = TaskPointsType.SuperType;
                points += GetPointWithSimple(200, simplePoints, ref type);
                break;
        }

        // A positive superPoints replaces the type-based value and forces the super-type number
        // style.
        if (superPoints > 0)
        {
            points = superPoints;
            type = TaskPointsType.SuperType;
        }

        // A tile that counts toward a target always scores the target value, even over
        // superPoints, while the number keeps the style chosen above.
        if (AddTileToTask(item.Type, item.Coords))
        {
            points = Constants.TILE_TARGET_POINTS;
        }

        AddPoints(points);

        FieldController.CountDownItem();
        CalculateTask();

        ParticlesController.EmmitPoints(item.Coords, points, type);
    }

    /// <summary>
    /// One tile can lower several targets. Each tile target whose colour is none or equals the
    /// tile's colour, and that still has quantity left, loses one and sends a particle toward the
    /// panel. Returns true if at least one target was lowered. Targets already at zero are skipped,
    /// so quantities never go below zero.
    /// </summary>
    private bool AddTileToTask(ItemType type, ItemCoords coords)
    {
        bool result = false;
        foreach (var target in _taskValues)
        {
            if(target.Type == TaskType.tile)
            {
                TaskColor color = GetTaskColorFromItemType(type);
                if (target.Color == TaskColor.none)
                {
                    if (target.Quantity > 0)
                    {
                        target.Quantity--;
                        ParticlesController.EmmitParticle(coords, target, DicreaseDisplayedTarget);
                        result = true;
                    }
                }
                else if(target.Color == color)
                {
                    if (target.Quantity > 0)
                    {
                        target.Quantity--;
                        ParticlesController.EmmitParticle(coords, target, DicreaseDisplayedTarget);
                        result = true;
                    }
                }
            }
            
        }

        return result;
    }

    /// <summary>
    /// With simplePoints the piece scores like a plain tile and its number switches back to the
    /// Base style; otherwise the given super value is returned and type is left as the caller set
    /// it.
    /// </summary>
    int GetPointWithSimple(int add ,bool simplePoints, ref TaskPointsType type)
    {
        if (simplePoints)
        {
            type = TaskPointsType.Base;
            return Constants.TILE_POINTS;
        }
        return add;
    }

    /// <summary>
    /// Adds points without touching any target and shows them in the super-type style at the item's
    /// cell.
    /// </summary>
    public void AddAditionalPoints(Fish item, int points)
    {
        AddPoints(points);
        CalculateTask();

        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.SuperType);
    }

    /// <summary>
    /// Scores DOWN_POINTS and lowers every down target that has quantity left; the displayed count
    /// follows when the particle lands.
    /// </summary>
    public void ReportDownItemDestroyed(DownItem item)
    {

        int points = Constants.DOWN_POINTS;
        AddPoints(points);

        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.down)
            {
                if (target.Quantity > 0)
                {
                    target.Quantity--;
                    ParticlesController.EmmitParticle(item.Coords, target, DicreaseDisplayedTarget);
                }
            }
        }
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Stone);

        FieldController.ReportDownItemDestroyed();                  
                       
        CalculateTask();
    }

    /// <summary>
    /// Scores a flat 1000 and lowers by one every back target that still has quantity left.
    /// </summary>
    public void ReportBackItemDamaged(Jar item)
    {
        int points = 1000;
        AddPoints(points);

        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.back)
            {
                if (target.Quantity > 0)
                {
                    target.Quantity--;
                    ParticlesController.EmmitParticle(item.Coords, target, DicreaseDisplayedTarget);
                }

                
            }
        }
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Ice);
        CalculateTask();
    }

    /// <summary>
    /// Stones score 400 but count toward no target, so only the points and the win check change.
    /// </summary>
    public void ReportBlockItemDamaged(Stone stone)
    {
        AddPoints(400);

        CalculateTask();

        ParticlesController.EmmitPoints(stone.Coords, 400, TaskPointsType.Stone);
    }

    /// <summary>
    /// Scores 1000 and lowers every diamond target that still has quantity left.
    /// </summary>
    public void ReportDiamondItemDamaged(Fish item)
    {
        int points = 1000;
        AddPoints(points);

        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.diamond)
            {
                if (target.Quantity > 0)
                {
                    target.Quantity--;
                    ParticlesController.EmmitParticle(item.Coords, target, DicreaseDisplayedTarget);
                }


            }
        }
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Ice);
        CalculateTask();
    }

    /// <summary>
    /// A yeti target counts either kind, yeti_1 counts only a regular yeti and yeti_2 only an
    /// alpha. An alpha scores 1000 and a regular one 500.
    /// </summary>
    public void ReportYetiItemDamaged(Yeti item)
    {
        int points = item.AlphaYeti ? 1000 : 500;
        AddPoints(points);

        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.yeti || (!item.AlphaYeti && target.Type == TaskType.yeti_1) || (item.AlphaYeti && target.Type == TaskType.yeti_2))
            {
                if (target.Quantity > 0)
                {
                    target.Quantity--;
                    ParticlesController.EmmitParticle(item.Coords ,target, DicreaseDisplayedTarget);
                }


            }
        }
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Ice);
        CalculateTask();
    }

    /// <summary>
    /// Scores 5000, and the number is drawn offset by (35, -35) from the wreath's cell.
    /// </summary>
    public void ReportWreathItemDamaged(Wreath item)
    {
        int points = 5000;
        AddPoints(points);

        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.wreath)
            {
                if (target.Quantity > 0)
                {
                    target.Quantity--;
                    ParticlesController.EmmitParticle(item.Coords, target, DicreaseDisplayedTarget);
                }


            }
        }
        Vector3 offset = new Vector3(35, -35, 0);
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Ice, offset);
        CalculateTask();
    }

    /// <summary>
    /// Scores 2000, lowers elf targets and plays the elf sound before the number appears.
    /// </summary>
    public void ReportElfItemDamaged(Elf item)
    {
        int points = 2000;
        AddPoints(points);

        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.elf)
            {
                if (target.Quantity > 0)
                {
                    target.Quantity--;
                    ParticlesController.EmmitParticle(item.Coords, target, DicreaseDisplayedTarget);
                }
            }
        }
        FieldController.SoundController.PlaySound(SoundType.game_elf_happy);
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Base);
        CalculateTask();
    }

    /// <summary>
    /// A bird lowers bird targets of its own tile colour or with no colour set, and it scores 1000
    /// either way.
    /// </summary>
    public void ReportBirdItemDamaged(Fish item)
    {
        int points = 1000;
        AddPoints(points);
        foreach (var target in _taskValues)
        {
            if (target.Type == TaskType.bird)
            {
                if (target.Color == GetTaskColorFromItemType(item.Type) || target.Color == TaskColor.none)
                {
                    if (target.Quantity > 0)
                    {
                        target.Quantity--;
                        ParticlesController.EmmitParticle(item.Coords, target, DicreaseDisplayedTarget);
                    }
                }
                
            }
        }

        FieldController.SoundController.PlaySound(SoundType.game_bird_collect);
        ParticlesController.EmmitPoints(item.Coords, points, TaskPointsType.Base);

        CalculateTask();
    }

    /// <summary>
    /// Adds to the score and resizes the progress bar. The points text is redrawn separately, by
    /// CalculateTask or by the caller.
    /// </summary>
    void AddPoints(int value)
    {
        _points += value;

        // The flag closes on the first call and WaitScoreSound reopens it 0.3 s later, so only one
        // wait runs at a time however often points arrive.
        if (_isCanPlayScoreSound)
        {
            _isCanPlayScoreSound = false;
            StartCoroutine(WaitScoreSound());
        }

        RefreshProgressbar();
    }

    private IEnumerator WaitScoreSound()
    {
        yield return new WaitForSeconds(0.3f);
        _isCanPlayScoreSound = true;
    }

    bool _isCanPlayScoreSound = true;

    /// <summary>
    /// This and Report5MixesInRow skip the call if the level is already lost, so the final loss is
    /// reported only once.
    /// </summary>
    public void ReportEchinusExplode()
    {
        if (!_isLoose)
        {
            TryLoose(true);
        }
    }

    public void Report5MixesInRow()
    {
        if (!_isLoose)
        {
            TryLoose(true);
        }
    }

    /// <summary>
    /// The points text is refreshed before the win check, so scoring still shows after a win. The
    /// level counts as won when every target in _taskValues is at zero, and a level with no targets
    /// is won on the first call. _isWin makes OnLevelWin fire once; finishing the level is left to
    /// ReportStepFinished.
    /// </summary>
    private void CalculateTask()
    {
        RefreshPointsText();

        if (_isWin)
        {
            return;
        }

        bool isCompleted = true;
        foreach (var target in _taskValues)
        {
            if (target.Quantity > 0)
            {
                isCompleted = false;
            }
            else if (!_isTask1SoundPlayed)
            {
                SoundManager.PlaySound(SoundType.game_item_complete);
                _isTask1SoundPlayed = true;
            }
        }

        if (isCompleted)
        {
            _isWin = true;
            FireOnWinLevelEvent();
        }
    }

    private void FireOnWinLevelEvent()
    {
        if (OnLevelWin != null)
        {
            OnLevelWin();
        }
    }

    private void RefreshTaskTextNow()
    {
        foreach (var target in _taskValues)
        {
            _taskPanel.RefreshText(target);
        }
    }

    private void RefreshPointsText()
    {
        PointsText.Text = _points.ToString();
        PointsText.Commit();
    }

    /// <summary>
    /// Runs when a target particle lands. It lowers every displayed entry with the same type and
    /// colour and redraws it on the panel.
    /// </summary>
    void DicreaseDisplayedTarget(LevelTarget target)
    {
        foreach(var item in _displayValues)
        {
            if (item.Type == target.Type && item.Color == target.Color)
            {
                item.Quantity--;
                _taskPanel.RefreshText(item);
            }
        }
    }

    /// <summary>
    /// Maps the score onto a bar width in three straight pieces: 0 to Bronze gives 32 to 93, Bronze
    /// to Silver gives 93 to 131, Silver to Gold gives 131 to 195, and at or above Gold the width
    /// stays 195. With Bronze 1000, Silver 2000 and Gold 3000, a score of 500 gives 32 + 61 × 0.5 =
    /// 62.5, and 2500 gives 131 + 64 × 0.5 = 163.
    /// </summary>
    private void RefreshProgressbar()
    {
        float value = 0;

        int Width1 = 32;
        int Width2 = 93;
        int Width3 = 131;
        int Width4 = 195;

        if (_points < _currentTask.Bronze)
        {
            value = Width1 + (Width2 - Width1) * ((float)_points / (float)_currentTask.Bronze);
        }
        else if (_points < _currentTask.Silver)
        {
            value = Width2 + (Width3 - Width2) * ((float)(_points - _currentTask.Bronze) / (float)(_currentTask.Silver - _currentTask.Bronze));
        }
        else if (_points < _currentTask.Gold)
        {
            value = Width3 + (Width4 - Width3) * ((float)(_points - _currentTask.Silver) / (float)(_currentTask.Gold - _currentTask.Silver));
        }
        else
        {
            value = Width4;
        }

        if (Progressbar != null)
        {
            // The bar is hidden while the score is zero or below and shown as soon as it turns
            // positive.
            if(_points<=0)
            {
                if(Progressbar.gameObject.activeSelf)
                {
                    Progressbar.gameObject.SetActive(false);
                }
            }
            else
            {
                if(!Progressbar.gameObject.activeSelf)
                {
                    Progressbar.gameObject.SetActive(true);
                }
            }

            if (value < Width4)
            {
                Progressbar.dimensions = new Vector2(value, Progressbar.dimensions.y);
            }
            else
            {
                Progressbar.dimensions = new Vector2(Width4, Progressbar.dimensions.y);
            }
        }

        // The upper stars use >= for all three, as EndLevel does.
        if (_points >= _currentTask.Bronze)
        {
            // Stars are only switched on here, so a star stays lit once its threshold is reached.
            StarsUpper[0].SetActive(true);
        }
        if (_points >= _currentTask.Silver)
        {
            StarsUpper[1].SetActive(true);
        }
        if (_points >= _currentTask.Gold)
        {
            StarsUpper[2].SetActive(true);
        }
    }

    /// <summary>
    /// Bronze and silver are taken as fractions of gold; the check on Gold keeps this from dividing
    /// by zero.
    /// </summary>
    private void RefreshStarPositions()
    {
        float cweel1Width = -150;
        float cweel2Width = 280;

        float cweelTotalWidth = cweel2Width - cweel1Width;

        float pos1 = 0;
        float pos2 = 0;

        if (_currentTask.Gold > 0.1f)
        {
            pos1 = (float)_currentTask.Bronze / (float)_currentTask.Gold;
            pos2 = (float)_currentTask.Silver / (float)_currentTask.Gold;
        }
    }

    /// <summary>
    /// Only tile, down and back targets get a name here, and a tile needs one of the six colours;
    /// anything else logs an error and returns an empty string.
    /// </summary>
    private string GetTaskSpriteName(TaskType type, TaskColor color)
    {
        switch (type)
        {
            case TaskType.tile:
                switch (color)
                {
                    case TaskColor.blue:
                        return "blue";
                    case TaskColor.green:
                        return "green";
                    case TaskColor.orange:
                        return "orange";
                    case TaskColor.purple:
                        return "purple";
                    case TaskColor.red:
                        return "red";
                    case TaskColor.yellow:
                        return "yellow";
                    default:
                        Debug.LogError(string.Format("cannot find icon for task: {0} & color {1}", type, color));
                        return string.Empty;
                }
            case TaskType.down:
                return "sock";
            case TaskType.back:
                return "ice";
            default:
                Debug.LogError(string.Format("cannot find icon for task: {0} & color {1}", type, color));
                return string.Empty;
        }
            
    }

    /// <summary>
    /// Called when a move has settled. A won level is finished here rather than at the moment of
    /// winning; otherwise, running out of moves starts the loss path.
    /// </summary>
    public void ReportStepFinished()
    {
        if(_isWin)
        {
            FinalLevel();
        }
        else
        {
            if (_steps <= 0)
            {
                TryLoose(false);
            }
        }
    }

    /// <summary>
    /// With explode set, the loss is final: there is no moves offer and _isLoose is set at once.
    /// </summary>
    private void TryLoose(bool explode)
    {
        if (explode)
        {
            _isLoose = true;
            FireOnLevelLooseEvent();
            PostLevelHelper.ShowPostLoseWindowPermanent();
            return;
        }

        // The callback decides: on success 5 moves are added, on failure the loss becomes final.
        // A later explosion's final loss calls it again, and a loss already final is not ended twice.
        PostLevelHelper.ShowPostLooseWindows(OnPurchaseSteps);
        firstLoose = false;
    }

    /// <summary>
    /// Bought moves are added to whatever is left, so from zero the player gets exactly
    /// MOVES_RESTORED, and the label is redrawn at once.
    /// </summary>
    private void OnPurchaseSteps(bool success)
    {
        if (success)
        {
            SendBuyMovesAnalyctis();
            _steps += Constants.MOVES_RESTORED;
            RefreshStepsText();
        }
        else if (!_isLoose)
        {           
            _isLoose = true;
            FireOnLevelLooseEvent();
        }
    }

    /// <summary>
    /// Saves the result with no stars, the score and the moves still left, then sends the loss
    /// analytics. The Points of 1 in the initializer is overwritten by the real score.
    /// </summary>
    private void FireOnLevelLooseEvent()
    {
        if (OnLevelLoose != null)
        {
            OnLevelLoose();
        }

        LevelEndData data = new LevelEndData()
        {
            Type = AppController.GetInstance().currentLevelVersion,
            Points =  1,
            Season = AppController.GetInstance().currentSeason,
            LevelNumber = AppController.GetInstance().currentLevel
        };
        data.Stars = 0;
        data.Points = _points;
        data.Moves = _steps;
        UserDataHolder.EndBattle(data);

        SendLooseLevelAnalyctis(data);
    }

    /// <summary>
    /// value2 is the number of moves made so far, and value4 is the move count of the Normal
    /// version of the level, whichever version is being played.
    /// </summary>
    private void SendBuyMovesAnalyctis()
    {
        AppController controller = AppController.GetInstance();
        AnalyticsEvent data = new AnalyticsEvent();
        data.event_name = "get extra moves";
        data.event_category = "purchase";
        data.event_label = "moves end " ;
        data.screen = "move store";
        data.event_id = "3.2";
        data.event_value = Constants.MOVES_RESTORED;
        ViralController.IncreaseViralActionId();
        data.event_count = ViralController.GetViralActionId();
        data.coin_operations = Constants.MOVES_PRICE;
        data.value2 = this._amountMoves;

        TaskData currentTask = controller.GetTaskForLevel(controller.currentSeason, controller.currentLevel, LevelType.Normal);
        if (currentTask != null)
        {
            data.value4 = currentTask.Moves;
        }

        controller.AnalyticsSender.SendEvent(data);
    }

    /// <summary>
    /// Nothing is sent for PayWall levels; value5 carries the gold threshold of the Normal version
    /// when that task exists.
    /// </summary>
    private void SendLooseLevelAnalyctis(LevelEndData data)
    {
        AppController controller = AppController.GetInstance();
        if (controller.currentLevelVersion == LevelType.PayWall)
        {
            return;
        }
        AnalyticsEvent analyticData = new AnalyticsEvent();
        analyticData.event_name = "lose game";
        analyticData.event_category = "end game";
        analyticData.screen = "level lose";
        analyticData.event_id = "2.7";
        analyticData.event_value = data.Points;
        analyticData.event_count = UserDataHolder.GetLevelAttempt(controller.currentSeason, controller.currentLevel, controller.currentLevelVersion);
        analyticData.value2 = _amountMoves;
        analyticData.value3 = data.Stars;
        TaskData currentTask = controller.GetTaskForLevel(controller.currentSeason, controller.currentLevel, LevelType.Normal);
        if (currentTask != null)
        {
            analyticData.value4 = currentTask.Moves;
            analyticData.value5 = currentTask.Gold;
        }
        analyticData.value6 = 0;

        controller.AnalyticsSender.SendEvent(analyticData);
    }

    private void ReturnToMap()
    {
        AppController.GetInstance().LoadSceneAsync("map");
    }

    /// <summary>
    /// _steps is lowered without a floor, and _amountMoves counts every started move, bought ones
    /// included.
    /// </summary>
    public void ReportStepStarted()
    {
        _steps--;
        _amountMoves++;
        RefreshStepsText();
    }

    private void RefreshStepsText()
    {
        StepsText.Text = _steps.ToString();
        StepsText.Commit();
    }


    /// <summary>
    /// Any leftover moves are played out by the emitter before EndLevel runs, 1 / _steps seconds
    /// apart (the emitter waits at least 0.2 s between them).
    /// </summary>
    private void FinalLevel()
    { 
        if (_steps > 0)
        {
            _fakeSteps = _steps;
            Emmiter.StartEmmision(_steps, 1f / _steps, EndLevel);
        }
        else
        {
            EndLevel();
        }
    }

    /// <summary>
    /// One star is given per threshold reached, each checked on its own: with Bronze 1000, Silver
    /// 2000 and Gold 3000, a score of 2500 gives two stars. The result returned by EndBattle is
    /// passed to the win windows.
    /// </summary>
    private void EndLevel()
    {
        LevelEndData data = new LevelEndData()
        {
            IsWin = true,
            Type = AppController.GetInstance().currentLevelVersion,
            Points = 1,
            Season = AppController.GetInstance().currentSeason,
            LevelNumber = AppController.GetInstance().currentLevel
        };

        int stars = 0;
        if (_points >= _currentTask.Bronze)
            stars++;
        if (_points >= _currentTask.Silver)
            stars++;
        if (_points >= _currentTask.Gold)
            stars++;

        data.Stars = stars;
        data.Points = _points;

        EndBattleResult result = UserDataHolder.EndBattle(data);

        SendWinLevelAnalyctis(data);

        PostLevelHelper.ShowPostWinWindows(result);
    }

    /// <summary>
    /// Same event shape as the loss one, with the star count also written into the label, for
    /// example "2 stars".
    /// </summary>
    private void SendWinLevelAnalyctis(LevelEndData data)
    {
        AppController controller = AppController.GetInstance();
        if (controller.currentLevelVersion == LevelType.PayWall)
        {
            return;
        }
        AnalyticsEvent analyticData = new AnalyticsEvent();
        analyticData.event_name = "win game";
        analyticData.event_category = "end game";
        analyticData.screen = "level win";
        analyticData.event_id = "2.6";
        analyticData.event_value = data.Points;
        analyticData.event_count = UserDataHolder.GetLevelAttempt(controller.currentSeason, controller.currentLevel, controller.currentLevelVersion);
        analyticData.event_label = data.Stars.ToString() + " stars";
        analyticData.value2 = _amountMoves;
        analyticData.value3 = data.Stars;
        TaskData currentTask = controller.GetTaskForLevel(controller.currentSeason, controller.currentLevel, LevelType.Normal);
        if (currentTask != null)
        {
            analyticData.value4 = currentTask.Moves;
            analyticData.value5 =   currentTask.Gold;
        }
        analyticData.value6 = 0;

        controller.AnalyticsSender.SendEvent(analyticData);
    }

    /// <summary>
    /// Each removed star adds 3000 points. The bar, task text and points are redrawn directly
    /// because no CalculateTask runs here.
    /// </summary>
    public void ReportStarDeleted()
    {
        _points += 3000;
        RefreshProgressbar();
        RefreshTaskTextNow();
        RefreshPointsText();
    }

    /// <summary>
    /// Counts the shown moves down once per star emitted during the play-out, stopping at zero;
    /// _steps itself is left unchanged.
    /// </summary>
    public void ReportStarEmmited()
    {
        if (_fakeSteps > 0)
        {
            _fakeSteps--;
        }
        StepsText.Text = _fakeSteps.ToString();
        StepsText.Commit();
    }

    public bool GetIsWinState()
    {
        return _isWin;
    }

    public bool GetIsLooseState()
    {
        return _isLoose;
    }

    /// <summary>
    /// Any item type that is not one of the six coloured tiles maps to none, which in AddTileToTask
    /// matches only tile targets with no colour.
    /// </summary>
    public TaskColor GetTaskColorFromItemType(ItemType type)
    {
        switch (type)
        {
            case ItemType.RedTile: return TaskColor.red;
            case ItemType.GreenTile: return TaskColor.green;
            case ItemType.BlueTile: return TaskColor.blue;
            case ItemType.YellowTile: return TaskColor.yellow;
            case ItemType.PurpleTile: return TaskColor.purple;
            case ItemType.OrangeTile: return TaskColor.orange;
        }
        return TaskColor.none;
    }

    TaskColor GetTaskColorFromItemTypeBlock(ItemType type)
    {
        switch (type)
        {
            case ItemType.StoneBlue: return TaskColor.blue;
            case ItemType.StoneGreen: return TaskColor.green;
            case ItemType.StonePurple: return TaskColor.purple;
            case ItemType.StoneRed: return TaskColor.red;
            case ItemType.StoneWhite: return TaskColor.orange;
            case ItemType.StoneYellow: return TaskColor.yellow;
        }
        return TaskColor.none;
    }

    public TaskData GetCurrentTask()
    {
        return _currentTask;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so any change a caller makes affects the win
    /// check.
    /// </summary>
    public List<LevelTarget> GetTaskValues()
    {
        return _taskValues;
    }

    public int GetCurrentMoves()
    {
        return _steps;
    }

    public int GetAmountMoves()
    {
        return _amountMoves;
    }

    public int GetCurrentPoints()
    {
        return _points;
    }
}
