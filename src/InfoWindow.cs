/*
 * Shows a header and a message. The LangElement overload looks up both texts and passes them to
 * the string overload, which commits each label.
 */
using UnityEngine;

public class InfoWindow : BaseWindow
{
    public TextMeshController Header;

    public TextMeshController Message;
    
    public void Init(LangElement header, LangElement message)
    {
        Init(LangManager.GetText(header), LangManager.GetText(message));
    }


    public void Init(string header, string message)
    {
        Header.Text = header;
        Header.Commit();

        Message.Text = message;
        Message.Commit();
    }
    
}
