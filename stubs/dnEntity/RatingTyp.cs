// Stand-in for the host program's dnEntity library.
namespace dnEntity.Enums.Mention
{
    /// <summary>
    /// What a rating band sums: the net price, less EkPreis, or less EkPreis2.
    /// </summary>
    public enum RatingTyp
    {
        Ordinary = 0,
        Einkauf = 1,
        Netto = 2
    }
}
