/*
 * Holds an inspector-editable list that pairs each running animation clip name with a logic speed
 * and an animation speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterConfiguration : MonoBehaviour {

    [System.Serializable]
    public class RunningAnimationBind {
        public string clipName;
        public float logicSpeed;
        public float animationSpeed;
    }

    public List<RunningAnimationBind> RunningAnimationsBinds = new List<RunningAnimationBind>();
}
