using UnityEngine;

/// <summary>
/// Base for moving objects. The subclasses shown call their own Init from Start.
/// </summary>
public abstract class ObjectMove : MonoBehaviour
{

    // Use this for initialization

    public abstract void Init();
}
