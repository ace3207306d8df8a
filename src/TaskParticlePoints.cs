/*
 * Shows a coloured score number that rises and fades, drawn with up to four digit sprites. The
 * controller calls Init once and then StartAnimation for each use. Update drives alpha and height
 * from the two curves and, once the timer reaches 1, OnEffectEnded resets the look and hands the
 * object back to TaskParticlesController.
 */
using UnityEngine;

public class TaskParticlePoints : MonoBehaviour
{
    public tk2dSprite[] Numbers;
    public Transform NumbersParent;
    public AnimationCurve AlphaChange;
    public AnimationCurve PosChange;

    private const float SPEED = 2;
    private float _timer = 0;
    private bool _isAnimated = false;
    private Vector3 _defaultPos;

    private TaskParticlesController _controller;

    private Transform _transform;

    private Color _color;

    public void Init(TaskParticlesController controller, Transform poolParent, float scale)
    {
        _controller = controller;
        _transform = transform;
        _transform.parent = poolParent;
        _transform.localPosition = Vector3.zero;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scores above 9999 are shown as 9999. Digits fill sprites from the left, and each unused
    /// sprite shifts the group right by 8: 500 uses three sprites, so NumbersParent ends at (-16,
    /// 4).
    /// </summary>
    public void StartAnimation(int points, Vector3 position, TaskPointsType type)
    {
        NumbersParent.localPosition = new Vector3(-24, 0, 0);
        this.gameObject.SetActive(true);
        _transform.localPosition = position;
        if (points > 9999)
        {
            points = 9999;
        }
        
        
        float shift = 0.0f;
        float deltaY = 4.0f;
        char[] digits = points.ToString().ToCharArray();
        for (int i = 0; i < 4; i++)
        {
            if(digits.Length > i)
            {
                Numbers[i].gameObject.SetActive(true);
                SetDigitSprite(i, digits[i]);
            }
            else
            {
                shift += 8.0f;
                Numbers[i].gameObject.SetActive(false);
            }
        }
        switch (type)
        {
            case TaskPointsType.Base:
                _color = new Color32(242,202,41,255);
               
                break;
            case TaskPointsType.SuperType:
                _color = new Color32(96,184,51,255);
                break;
                
            case TaskPointsType.Stone:
                _color = new Color32(4,169,254,255);
                break;
            case TaskPointsType.Ice:
                _color = new Color32(229,92,45,255);
                // Ice numbers start 32 units up instead of 4.
                deltaY = 32f;
                break;
        }
        ChangeNumberColors(_color);
        NumbersParent.localPosition += new Vector3(shift, deltaY, 0);
        _isAnimated = true;
        // Taken after the shift, so the curve offsets are added to the final start position.
        _defaultPos = NumbersParent.localPosition;
    }

    /// <summary>
    /// The sprite is named by the digit character itself, so '5' selects the sprite "5".
    /// </summary>
    void SetDigitSprite(int spriteIndex, char value)
    {
        Numbers[spriteIndex].SetSprite(new string(value, 1));
    }

    void Update()
    {
        if (_isAnimated)
        {
            if (_timer < 1.0f)
            {
            // SPEED of 2 makes the curves run from 0 to 1 in about half a second.
            _timer += Time.deltaTime * SPEED;
            float alpha = AlphaChange.Evaluate(_timer);

            // Only alpha changes; the colour set in StartAnimation is read back from the first
            // digit.
            Color numberColor = new Color(Numbers[0].color.r, Numbers[0].color.g, Numbers[0].color.b, alpha);
            ChangeNumberColors(numberColor);

            float offsetY = PosChange.Evaluate(_timer);
            NumbersParent.localPosition = _defaultPos + new Vector3(0, offsetY, 0);
            }
            else
            {
                // _timer is reset so the next StartAnimation plays the curves from zero.
                _timer = 0;
                OnEffectEnded();
            }
        }
    }

    void ChangeNumberColors(Color color)
    {
        for (int i = 0; i < Numbers.Length; i++)
        {
            Numbers[i].color = color;
        }
    }


    /// <summary>
    /// Restores full alpha and the parent position so the next use starts visible, then returns the
    /// object to the pool.
    /// </summary>
    public void OnEffectEnded()
    {
        NumbersParent.localPosition = Vector3.zero;
        Color numberColor = new Color(Numbers[0].color.r, Numbers[0].color.g, Numbers[0].color.b, 1.0f);
        ChangeNumberColors(numberColor);
        _controller.OnParticleMoveEnded(this);
        
    }

    public void Deactivate()
    {
        this.gameObject.SetActive(false);
        _transform.localPosition = Vector3.zero;
    }
}
