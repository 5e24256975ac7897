/*
 * Help dialog whose text depends on a HelpDialogOptions value passed to PreShow. PreShow sets the
 * matching translation key on the ITranslationText component of helpContent; close returns to the
 * previous route.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HelpDialog : UIPanelBase
{
    public GameObject helpContent;
    private ITranslationText helpText;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        // The component is looked up again on every showing, before the key is chosen.
        helpText = helpContent.GetComponent<ITranslationText>();

        // With a null param, or an option that has no case below, the text keeps whatever key it
        // had before.
        if (param != null)
        {
            // param must hold a boxed HelpDialogOptions value, otherwise this unboxing cast
            // throws.
            switch ((HelpDialogOptions) param)
            {
                case HelpDialogOptions.DailyRewards:
                helpText.SetTranslationKey("help_content_daily_rewards");
                    break;
                case HelpDialogOptions.StoryMode:
                helpText.SetTranslationKey("help_content_story_mode");
                    break;
                case HelpDialogOptions.SpaceArena:
                helpText.SetTranslationKey("help_content_space_arena");
                    break;
            }
        }

        yield break;
    }

    public void OnCloseClick()
    {
        GoBackOneRoute();
    }
}
