/*
 * Shows a dialog with a title and scrollable text, using the "AboutDialog" or "HelpDialog" prefab.
 * The text object is moved under a new list item container so the scroll list can hold and scroll
 * it. The version name and build tag are appended to the text. Two tap handlers share the _secret
 * counter, and one tap sequence swaps the text for build info.
 */
using UnityEngine;

public class AboutDialog : AbstractClosableButtonsDialog
{
    public SpriteText titleText;
    public UIScrollList scrollList;
    public SpriteText text;

    private int _secret = 0;

    protected override string GetPrefabName()
    {
        return "AboutDialog";
    }

    public static AboutDialog ShowAboutDialog(App app, string localizedTitle, string localzedText)
    {
        return ShowDialog(app, localizedTitle, localzedText, "AboutDialog");
    }

    public static AboutDialog ShowHelpDialog(App app, string localizedTitle, string localzedText)
    {
        return ShowDialog(app, localizedTitle, localzedText, "HelpDialog");
    }

    private static AboutDialog ShowDialog(App app, string localizedTitle, string localzedText, string prefabName)
    {
        // The prefab must carry an AboutDialog component; otherwise the cast yields null and the
        // field accesses below throw.
        AboutDialog dialogInstance = ShowDialog(app, prefabName) as AboutDialog;
        var container = new GameObject("Container");
        UIListItemContainer listItem = container.AddComponent<UIListItemContainer>();
        dialogInstance.titleText.Text = localizedTitle;
        
        // The text is reparented before the item is added and scanned, so the container includes
        // it.
        dialogInstance.text.transform.parent = container.transform;
        dialogInstance.text.transform.localPosition = Vector3.zero;
        // No separator goes between the localized text and the version name; only the version name
        // and build tag are separated by a space.
        dialogInstance.text.Text = localzedText + AJavaTools.GameInfo.GetVersionName() + " " + AJavaTools.Properties.GetBuildTag();
        
        dialogInstance.scrollList.AddItem(listItem);
        
        listItem.ScanChildren();
        dialogInstance.scrollList.UpdateCamera();
        
        return dialogInstance;
    }

    private void OnSecretButton1Tap()
    {
        _secret++;
    }

    private void OnSecretButton2Tap()
    {
        // The text changes only when the product is exactly 6, for example after two taps on the
        // first button then one here (2 * 3 = 6). Tapping here first keeps the count at 0, and the
        // counter is never reset.
        _secret *= 3;

        if (_secret == 6)
        {
            this.text.Text = BuildInfoText.Get(true);
            this.scrollList.UpdateCamera();
        }
    }
}
