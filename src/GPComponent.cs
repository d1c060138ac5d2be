/*
 * Empty MonoBehaviour base class that Grabbable and ObjectFader derive from.
 */
using System;

using UnityEngine;
using Object = UnityEngine.Object;

using TNet;

public class GPComponent : MonoBehaviour
{
}
