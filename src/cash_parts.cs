/*
 * Keeps one persistent holder of tile prefabs and hands them to the scene's Level_Generator as its
 * stocks. Awake runs before the generator's Start, so tiles are built from these parts. The
 * hand-off is repeated on every scene load.
 */
using UnityEngine;

public class cash_parts : MonoBehaviour {

    public Transform[] parts;

    private void Awake()
    {
        cash_parts[] insts = FindObjectsOfType(typeof(cash_parts)) as cash_parts[];

        if (insts.Length > 1)
            Destroy(gameObject);
        else
        {
            DontDestroyOnLoad(gameObject);
            AddCashToGenerator();
        }
    }

    void AddCashToGenerator()
    {
        if (FindObjectOfType(typeof(Level_Generator)))
        {
            Level_Generator script = FindObjectOfType(typeof(Level_Generator)) as Level_Generator;
            script.stocks = parts;
        }

        print("11111111111   " + Random.value);
    }

    void OnLevelWasLoaded(int level)
    {
        AddCashToGenerator();
    }
}
