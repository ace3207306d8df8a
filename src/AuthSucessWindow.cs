/*
 * Window whose Init only commits the message label's current text.
 */
using UnityEngine;

public class AuthSucessWindow : BaseWindow
{
    public TextMeshController Message;


    public void Init(bool firstTimeLogin)
    {
        Message.Commit();
    }
    
}
