/*
 * Pairs a delegate with an owner object so that Invoke runs the delegate only while obj is
 * non-null. The three arities cover zero, one and two parameters. obj is typed object, so the
 * check is a plain reference comparison.
 */
using UnityEngine;

public class OCAction
{
    public object obj;
    public System.Action action;

    public void Invoke()
    {
        if (obj != null)
        {
            action.Invoke();
        }
    }
}

public class OCAction<T>
{
    public object obj;
    public System.Action<T> action;

    public void Invoke(T param)
    {
        if (obj != null)
        {
            action.Invoke(param);
        }
    }
}

public class OCAction<T1, T2>
{
    public object obj;
    public System.Action<T1, T2> action;

    public void Invoke(T1 param1, T2 param2)
    {
        if (obj != null)
        {
            action.Invoke(param1, param2);
        }
    }
}
