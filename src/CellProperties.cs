/*
 * Holds one board cell's state; Awake parses row and column from a name such as 2_3 and throws if
 * either part isn't an integer.
 */
using UnityEngine;

public class CellProperties : MonoBehaviour
{
    public int row_No;
    public int col_No;
    public bool isOccupied;
    public bool isBombAffected;
    public bool isHole;
    public Transform cur_Card;

    void Awake()
    {
        string[] name = gameObject.name.Split('_');
        row_No = int.Parse(name[0]);
        col_No = int.Parse(name[1]);

       

        
    }
}
