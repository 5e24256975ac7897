/*
 * Asks for confirmation after a replay and hands each button to a callback from the DialogParams
 * given to PreShow. If the button has no callback, or no DialogParams was passed, the dialog goes
 * back one route instead.
 */
using System.Collections;

public class ReplayAfterDialog : UIPanelBase
{
    private DialogParams myParams;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
		PreShowStaticStuff();

        if (param is DialogParams)
        {
            myParams = (DialogParams) param;
        }
        else
        {
            // Cleared so that callbacks from an earlier showing cannot fire; interrupt is then set
            // on the route params.
            myParams = null;
            returnValue.interrupt = true;
        }

        yield break;
    }

    public void OnOkClick()
    {
        // A DialogParams without onOk behaves like no params at all and just closes the dialog.
        if (myParams != null && myParams.onOk != null)
        {
            myParams.onOk();
        }
        else
        {
            GoBackOneRoute();
        }
    }

    public void OnCancelClick()
    {
        if (myParams != null && myParams.onCancel != null)
        {
            myParams.onCancel();
        }
        else
        {
            GoBackOneRoute();
        }
        
        
    }
}
