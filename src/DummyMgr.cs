/*
 * Maps named attachment slots of a character to child transforms found under its root transform.
 * The root itself stands in for any slot that wasn't found, so effects can always attach
 * somewhere.
 */
using System.Collections.Generic;
using UnityEngine;

public class DummyMgr
{
    public enum Type
    {
        MAIN,
        TOP,
        MIDDLE,
        BOTTOM,
        TAP,
        OFF_HAND,
        MAIN_HAND,
        ARROW,
        QUIVER,
        EXTRA1,
        EXTRA2,
        NUM_DUMMIES
    }
    private Dictionary<Type, Transform> _dummies;
    private Transform _mainTransform;

    /// <summary>
    /// TAP is never looked up, so it always resolves to the root. ARROW falls back to main_hand,
    /// then to the torso dummy, and only then to the root through Get.
    /// </summary>
    public DummyMgr(Transform transform)
    {
        _mainTransform = transform;
        _dummies = new Dictionary<Type, Transform>((int)Type.NUM_DUMMIES);
        _dummies[Type.MAIN] = _mainTransform;
        _dummies[Type.TOP] = _mainTransform.Find("Dummies/Top");
        _dummies[Type.MIDDLE] = _mainTransform.Find("Dummies/Torso");
        _dummies[Type.BOTTOM] = _mainTransform.Find("Dummies/Bottom");
        _dummies[Type.TAP] = null;
        _dummies[Type.OFF_HAND] = UnityUtils.FindTransform(_mainTransform, "off_hand");
        _dummies[Type.MAIN_HAND] = UnityUtils.FindTransform(_mainTransform, "main_hand");
        _dummies[Type.ARROW] = UnityUtils.FindTransform(_mainTransform, "arrow_place");
        _dummies[Type.QUIVER] = UnityUtils.FindTransform(_mainTransform, "quiver_place");
        _dummies[Type.EXTRA1] = UnityUtils.FindTransform(_mainTransform, "extra1_place");
        _dummies[Type.EXTRA2] = UnityUtils.FindTransform(_mainTransform, "extra2_place");


        if (null == _dummies[Type.ARROW])
        {
            _dummies[Type.ARROW] = _dummies[Type.MAIN_HAND];
        }

        if (null == _dummies[Type.ARROW])
        {
            _dummies[Type.ARROW] = _dummies[Type.MIDDLE];
        }
    }

    /// <summary>
    /// Returns the root for an unknown or null slot, so callers get a transform as long as the root
    /// exists.
    /// </summary>
    public Transform Get(Type type)
    {
        return _dummies.ContainsKey(type) && null != _dummies[type] ? _dummies[type] : _mainTransform;
    }

    public Transform torsoDummy
    {
        get { return Get(Type.MIDDLE); }
    }

    public Transform feetsDummy
    {
        get { return Get(Type.BOTTOM); }
    }

    public Transform headDummy
    {
        get { return Get(Type.TOP); }
    }

    public Transform arrowDummy
    {
        get { return Get(Type.ARROW); }
    }
}
