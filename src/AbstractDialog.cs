/*
 * Base MonoBehaviour for dialogs opened through app.dialogsQueue. ShowDialog also sets
 * app.popUpShown, but AddDialog does not. Update closes the dialog on Escape unless loading or in
 * a tutorial.
 */
using System;
using UnityEngine;

public abstract class AbstractDialog : MonoBehaviour
{ 
    protected App _app = null;

    public event Action DialogClosed;

    protected abstract string GetPrefabName();

    protected AbstractDialog()
    {
    }

    protected static AbstractDialog ShowDialog(App app, string prefabName)
    {
        AbstractDialog dialog = app.dialogsQueue.Show(prefabName);
        dialog._app = app;
        app.popUpShown = true;
        return dialog;
    }
    
    protected static AbstractDialog AddDialog(App app, string prefabName)
    {
        AbstractDialog dialog = app.dialogsQueue.Show(prefabName);
        dialog._app = app;

        return dialog;
    }

    public virtual void OnActivate()
    {
    }

    public void CloseDialog()
    {
        _app.dialogsQueue.Close(this);
        LangUtils.InvokeEvent(DialogClosed);
        // This flag is cleared even for dialogs opened with AddDialog.
        _app.popUpShown = false;

        // While loading, the queue is not advanced, so the next dialog waits.
        if (!_app.loadingNow)
            _app.dialogsQueue.Advance();
    }

    void OnDestroy()
    {
        _app = null;
    }

    void Update()
    {
        if (!_app.loadingNow && Input.GetKeyUp(KeyCode.Escape))
            if (!_app.coreCtx.isTutorial)
            {
                CloseDialog();
            }
    }
}
