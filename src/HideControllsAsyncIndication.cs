/*
 * Extends the async indication: while an operation runs it hides a controls object and shows an
 * optional stub, and it restores the controls once the result animation ends.
 */
using UnityEngine;

public class HideControllsAsyncIndication : BaseAsyncIndication
{
    [SerializeField]
    protected GameObject _controlls;
    [SerializeField]
    protected GameObject _stub;
    [SerializeField]
    protected GUILocalizedText _stubText;

    protected override void Start()
    {
        base.Start();

        if(_stub != null)
        {
            _stub.SetActive(false);
        }
    }

    public override void ReportOperationStart()
    {
        base.ReportOperationStart();

        _controlls.SetActive(false);

        if (_stub != null)
        {
            _stub.SetActive(true);
        }
        if(_stubText != null)
        {
            _stubText.UpdateText(null);
        }
    }    

    protected override void OnAnimationEnds(bool result)
    {
        // Controls come back before the base hides the indicators and raises the finish event, so
        // listeners find them active.
        _controlls.SetActive(true);

        if(_stub != null)
        {
            _stub.SetActive(false);
        }
        base.OnAnimationEnds(result);
    }
}
