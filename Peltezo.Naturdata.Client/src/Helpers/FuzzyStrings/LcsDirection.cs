/*
 * Four directions: None is zero and the rest are 1 to 3.
 */
namespace Peltezo.Naturdata.Client.Helpers.FuzzyStrings
{
    internal enum LcsDirection
    {
        None = 0,
        North,
        West,
        NorthWest,
    }
}
