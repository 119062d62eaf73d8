/*
 * Checks one achievement by calling a named method on a component through reflection and returning
 * its bool result.
 */
using UnityEngine;

using System.Reflection;

public class AchievementsControlInstance
{
    public string id;
    MonoBehaviour c;
    string fn;

    public AchievementsControlInstance(string id, MonoBehaviour c, string fnName)
    {
        this.id = id;
        this.c = c;
        this.fn = fnName;
    }

    public bool Check()
    {
        // Only public methods are found; when none matches, the name is logged and the check
        // fails.
        MethodInfo m = this.c.GetType().GetMethod(this.fn);
        if (m != null)
        {
            return (bool)m.Invoke(this.c, null);
        }
        else
        {
            MonoBehaviour.print("error @:" + this.fn);
            return false;
        }

    }

}
