// Stand-in of the RobotStudio host's API (ABB.Robotics.RobotStudio.UI), written from the add-in's calls.
using System;
using System.Collections.Generic;

namespace ABB.Robotics.RobotStudio.UI
{
    public static class UIServices
    {
        /// <summary>Natural order: runs of digits compare by value ("Path_2" before "Path_10"), text ignores case.</summary>
        public static int NaturalOrderSort(string x, string y)
        {
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string a = x.Substring(si, i - si).TrimStart('0');
                    string b = y.Substring(sj, j - sj).TrimStart('0');
                    int c = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
                    if (c != 0)
                        return c;
                }
                else
                {
                    int c = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (c != 0)
                        return c;
                    i++;
                    j++;
                }
            }
            int rest = (x.Length - i).CompareTo(y.Length - j);
            return rest != 0 ? rest : string.CompareOrdinal(x, y);
        }

        /// <summary><see cref="NaturalOrderSort"/> as a comparer.</summary>
        public static IComparer<string> NaturalOrderSorter { get; } = Comparer<string>.Create(NaturalOrderSort);
    }
}
