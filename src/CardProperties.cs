using UnityEngine;

/// <summary>
/// What a card is and whose it is; read when it is placed and when lines are checked.
/// </summary>
public class CardProperties : MonoBehaviour
{
    public CardName cardName;
    public CardValue cardValue;
    public CardType cardType;
    public CardOwner cardOwner;
}
