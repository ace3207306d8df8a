/*
 * A pooled icon that flies from a board cell to the task panel when a target is counted. Init
 * parents it to the pool and hides it. StartFly places it and picks its sprite from the target's
 * type and colour, and Update then moves it every frame until it arrives. On arrival it calls its
 * callback once with the target and hands itself back to TaskParticlesController through
 * OnParticleMoveEnded.
 */
using System;
using UnityEngine;

public class TaskParticle : MonoBehaviour
{
   
    private const string BIRD_TASK = "task_bird_";
    private const string TILE_TASK = "task_tile_";
    private const string BACK_TASK = "task_ice";
    private const string DIAMOND_TASK = "task_diamond";

    private const string DOWN_TASK = "task_bag";
    private const string ELF_TASK = "task_elf";
    private const string WREATH_TASK = "task_wreath";
    private const string YETI_1 = "task_tile_yeti_regular";
    private const string YETI_2 = "task_tile_yeti_alpha";
    private const string YETI = "task_tile_yeti_any";
    private const string ANY_COLOR = "any";
    public tk2dSprite MainSprite;

    private Vector3 _postitionTarget;

    private bool _isNeedMove = false;

    private Transform _transform;
    private TaskParticlesController _controller;

    private Action<LevelTarget> _callback;

    private float distance;

    private Vector3 _randomDirection;

    private float _timer;
    private float _maxTime;

    private TaskType _type;
    private LevelTarget _levelTarget;

    public void Init(TaskParticlesController controller, Transform poolParent, float scale)
    {
        _transform = transform;
        _transform.parent = poolParent;
        _transform.localPosition = Vector3.zero;
        _controller = controller;
        MainSprite.scale = new Vector3(scale, scale, scale);
        this.gameObject.SetActive(false);
    }

    private void SetGraphics(TaskType type, TaskColor color)
    {
        _type = type;
        string spriteName = GetSpriteName(type, color);
        if (!String.IsNullOrEmpty(spriteName))
        {
            MainSprite.SetSprite(spriteName);
        }
    }

    /// <summary>
    /// The colour name comes from Constants.COLOR_NAMES, indexed by the enum value. An index
    /// outside the array leaves the name empty, so a bird or tile target then gets the "any"
    /// sprite, for example task_bird_any. Other types ignore colour, and an unknown type logs an
    /// error and returns an empty string, which SetGraphics skips.
    /// </summary>
    public static string GetSpriteName(TaskType type, TaskColor color)
    {
        string colorName = string.Empty;
        int index = (int)color;
        if (index >= 0 && index < Constants.COLOR_NAMES.Length)
        {
            colorName = Constants.COLOR_NAMES[index];
        }
        switch (type)
        {
            case TaskType.back:
                return BACK_TASK;
            case TaskType.bird:
                return FindSpriteName(BIRD_TASK, colorName, true);
            case TaskType.diamond:
                return DIAMOND_TASK;
            case TaskType.down:
                return DOWN_TASK;
            case TaskType.elf:
                return ELF_TASK;
            case TaskType.tile:
                return FindSpriteName(TILE_TASK, colorName, true);
            case TaskType.wreath:
                return WREATH_TASK;
            case TaskType.yeti:
                return YETI;
            case TaskType.yeti_1:
                return YETI_1;
            case TaskType.yeti_2:
                return YETI_2;
        }
        Debug.LogError(string.Format("cannot find icon task : {0} - {1}", type, color));
        return string.Empty;
    }

    /// <summary>
    /// With an empty colour it returns baseName plus "any", unless canBeUncolored is false, in
    /// which case it logs and returns empty; every call here passes true.
    /// </summary>
    private static string FindSpriteName(string baseName, string colorName, bool canBeUncolored = true)
    {
        if (string.IsNullOrEmpty(colorName))
        {
            if (!canBeUncolored)
            {
                Debug.LogError(string.Format("cannot find icon task : {0} - {1}", baseName, colorName));
                return string.Empty;
            }
            return baseName + ANY_COLOR;
        }
        return baseName + colorName;
    }

    public void Activate()
    {
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// localStart is in the parent's local space, while postitiontarget is compared with the world
    /// position in Update.
    /// </summary>
    public void StartFly(Vector3 localStart, Vector3 postitiontarget, LevelTarget levelTarget, Action<LevelTarget> callback)
    {
        _transform.localPosition = localStart;
        _postitionTarget = postitiontarget;
        _levelTarget = levelTarget;
        _isNeedMove = true;
        _callback = callback;
        _randomDirection = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(0.3f, 1.0f), 0.0f);
        _maxTime = UnityEngine.Random.Range(0.3f, 0.5f);

        SetGraphics(levelTarget.Type, levelTarget.Color);
        
    }

    void Update()
    {
        if (_isNeedMove)
        {
            distance = (_transform.position - _postitionTarget).magnitude;
            // Moves 750 world units per second until within 2 units, then snaps onto the target
            // and stops.
            if (distance > 2.0f)
            {
                _transform.position = Vector3.MoveTowards(_transform.position, _postitionTarget, Time.deltaTime * 750.0f);
            }
            else
            {
                _transform.position = _postitionTarget;
                _isNeedMove = false;
                if(_callback != null)
                {
                    _callback(_levelTarget);
                    // The callback is cleared after use, so a reused particle cannot fire the
                    // previous target's callback.
                    _callback = null;
                }
                _controller.OnParticleMoveEnded(this);
            }
        }
    }

    public void Deactivate()
    {
        this.gameObject.SetActive(false);
        _transform.localPosition = Vector3.zero;
    }

    public TaskType GetCurrentType()
    {
        return _type;
    }
}
