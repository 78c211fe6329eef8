/*
 * Presents dialog prefabs either at once or one at a time from a queue, stacks visible dialogs in
 * depth under the UI camera, and pauses game time while any dialog is shown. Show activates a
 * dialog immediately, while Add parks it in the queue. Update calls Advance, which activates the
 * next queued dialog only when nothing is visible and the app isn't loading. Activation takes a
 * depth slot and freezes time; Close gives the slot back and restores time once the visible list
 * is empty. Clear, also run from OnDestroy, destroys every dialog still held.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogsQueue : MonoBehaviour
{
    /// <summary>
    /// Depth starts at 60 and each acquired slot moves 10 toward zero: the first dialog sits at
    /// local z 50 and a second at 40, and releasing one moves the depth back by 10.
    /// </summary>
    public const float MAXIMUM_DEPTH = 60f;
    public const float DEPTH_DELTA = -10.0f;

    public float depth
    {
        get
        {
            return _depth;
        }
    }
    
    App _app;
    int _dialogsCounter = 0;

    float _depth = MAXIMUM_DEPTH;
    Queue<AbstractDialog> _queued = new Queue<AbstractDialog>();
    List<AbstractDialog> _visible = new List<AbstractDialog>();

    public int GetActiveDialogsNumber()
    {
        return _dialogsCounter;
    }

    public void Initialize(App app)
    {
        _app = app;
    }

    public float AcquireDepth()
    {
        _depth += DEPTH_DELTA;
        _dialogsCounter++;
        return _depth;
    }

    public void ReleaseDepth()
    {
        _dialogsCounter--;
        _depth -= DEPTH_DELTA;
    }

    /// <summary>
    /// Returns null both when the prefab can't be loaded and when the loaded object has no
    /// AbstractDialog component.
    /// </summary>
    AbstractDialog Create(string prefabName)
    {
        GameObject dialogPrefab = AssetBundlesUtils.CheckLoadAndInstantiatePrefab(App.uiPath + "Dialogs/" + prefabName);
        if(dialogPrefab != null)
        {
            AbstractDialog comp = dialogPrefab.GetComponent<AbstractDialog>();
            if(comp != null)
            {
                return comp;
            }
        }
        return null;
    }

    void DetargetPointers()
    {
        if (UIManager.Exists())
        {
            UIManager uiManager = UIManager.instance;
            int pointerCount = uiManager.PointerCount;
            for (int pointerIndex = 0; pointerIndex < pointerCount; ++pointerIndex)
            {
                uiManager.Detarget(pointerIndex);
            }
        }
    }

    void Activate(AbstractDialog dialog)
    {
        Time.timeScale = 0;
        DetargetPointers();

        // Parenting to the UI camera turns the acquired depth into a z offset in camera space, so
        // each newer dialog gets a smaller z than the ones activated before it.
        Transform tr = dialog.GetComponent<Transform>();
        tr.parent = _app.uiCamera.transform;
        float depth = AcquireDepth();
        tr.localPosition = new Vector3(0f, 0f, depth);
        _visible.Add(dialog);
        dialog.OnActivate();
    }

    public AbstractDialog Show(string prefabName)
    {
        AbstractDialog dialog = Create(prefabName);
        if(dialog != null)
        {
            Activate(dialog);
        }
        return dialog;
    }

    public AbstractDialog Add(string prefabName)
    {
        AbstractDialog dialog = Create(prefabName);
        if(dialog != null)
        {
            _queued.Enqueue(dialog);
            // Queued dialogs stay instantiated, pushed to local z -100, until Advance activates
            // them and Activate repositions them.
            dialog.transform.localPosition = new Vector3 (0f, 0f, -100f);
        }
        return dialog;
    }

    void Update()
    {
        if (!_app.loadingNow)
        {
            Advance();
        }
    }

    /// <summary>
    /// Time is resumed only once no other dialog is still visible.
    /// </summary>
    public void Close(AbstractDialog dialog)
    {
        ReleaseDepth();
        _visible.Remove(dialog);

        Transform tr = dialog.GetComponent<Transform>();
        tr.parent = null;

        GameObject.Destroy(dialog.gameObject);
		if (_visible.Count == 0)
		{
			Time.timeScale = 1;
		}
    }

    public void Advance()
    {
        if(_visible.Count == 0 && _queued.Count > 0)
        {
            AbstractDialog dialog = _queued.Dequeue();
            Activate(dialog);
        }
    }

    public void Clear()
    {
        foreach(AbstractDialog dialog in _visible)
        {
            if (dialog != null)
            {
                GameObject.Destroy(dialog.gameObject);
            }
        }
        foreach (AbstractDialog dialog in _queued)
        {
            if (dialog != null)
            {
                GameObject.Destroy(dialog.gameObject);
            }
        }
        _visible.Clear();
        _queued.Clear();
        _depth = MAXIMUM_DEPTH;
        Time.timeScale = 1;
    }

    public bool IsEmpty()
    {
        return (_visible.Count == 0 && _queued.Count == 0);
    }

    void OnDestroy()
    {
        Clear();
        _app = null;
    }
}
