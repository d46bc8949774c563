using System.Collections.Generic;

public static class Extensions
{
    /// <summary>
    /// One element of the list, picked at random.
    /// </summary>
    public static T Random<T>(IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}
