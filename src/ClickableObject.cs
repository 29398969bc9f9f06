/*
 * Relays OnClick from IClickableObject to the assignable OnClickAction callback, and does nothing
 * when no callback is set.
 */
using System;
using Framework;
using UnityEngine;

public class ClickableObject : MonoBehaviour, IClickableObject
{
    public Action OnClickAction;

    public void OnClick()
    {
        OnClickAction?.Invoke();
    }
}
