// Klasa wyliczeniowa dla wartości
public enum CardValue
{
    /// <summary>
    /// Underlying values run 0 to 3, matching the suffixes.
    /// </summary>
    Val0,
    Val1,
    Val2,
    Val3
}

// Klasa wyliczeniowa dla nazwy karty
public enum CardName
{
    chicken,
    rabbit,
    shark,
    skeleton,
    bomb,
    thunder,
    box,
    hole
}

// Kalsa wyliczeniowa dla typu karty
public enum CardType
{
    Normal,
    Special
}

// Klasa wyliczeniowa dla właściciela karty
public enum CardOwner
{
    /// <summary>
    /// An unassigned owner defaults to local, the first member.
    /// </summary>
    local,
    remote
}
