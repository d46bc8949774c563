/*
 * On start, logs the level and score of each TableLevel row that Table.Query returns for a null
 * argument, then the scores for levels 10 and 9.
 */
using table;
using UnityEngine;

public class TableTest : MonoBehaviour
{
    void Start()
    {
        foreach (var item in Table.Query<TableLevel>(null))
        {
            Debug.Log(string.Format("{0}, {1}", item.level, item.score));
        }

        Debug.Log(TableLevel.GetScore(10));
        Debug.Log(TableLevel.GetScore(9));
    }
}
