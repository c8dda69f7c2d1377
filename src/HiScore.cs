/*
 * Holds one serializable high-score record whose ordering sorts records by score, highest first.
 */
using System;

/*
    This struct holds a single high score
*/
[Serializable]
public struct tHiScore : IComparable
{
    public string szName;
    public int nValue;
    public int nBiggestWin;
    public int nLetters;
    public int nBiggestMult;

    public tHiScore(int _nValue, int _nBiggestWin, int _nLetters, int _nBiggestMult, string _szName)
    {
        szName = _szName;
        nValue = _nValue;
        nBiggestMult = _nBiggestMult;
        nBiggestWin = _nBiggestWin;
        nLetters = _nLetters;
    }

    /// <summary>
    /// Negating the comparison gives descending order: 500 against 300 yields -1, so 500 sorts
    /// first. A non-tHiScore object compares as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is tHiScore)
        {
            tHiScore other = (tHiScore)obj;

            return -nValue.CompareTo(other.nValue);
        }
        else return 0;
    }
}
