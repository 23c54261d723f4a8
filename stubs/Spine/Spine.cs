// Stand-in for the Spine runtime (third-party animation plug-in): the attributes and component the scripts name.
using System;
using UnityEngine;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute
    {
        public SpineAnimation(string startsWith, string dataField) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute
    {
        public SpineEvent(string startsWith, string dataField) { }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
    }
}
