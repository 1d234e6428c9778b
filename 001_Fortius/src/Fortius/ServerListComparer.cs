/*
 * Sorts boxed MultiPlayCore.ServerStruct entries for a server list by one column, which set_index
 * chooses. The static MultiPlayCore.descend flag reverses the order by swapping the two arguments
 * before the column switch. Each column is compared with CaseInsensitiveComparer: it ignores case
 * for strings and uses the values' ordinary comparison otherwise. The two flag columns are first
 * mapped to small integer ranks, so rows sort by those ranks.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace Fortius
{
	/// <summary>
	/// Summary description for ServerListComparer.
	/// </summary>
	public class ServerListComparer : IComparer  
	{
        /// <summary>
        /// Column index from 0 to 7; any other value takes the default branch.
        /// </summary>
        protected int t_num = 2; // sorteer op selected_ride;
        public void set_index(int idx)
        {
            t_num = idx;
        }
        int IComparer.Compare(System.Object x, System.Object y)  
        {
            // Swapping x and y reverses the result for every column, so ascending and descending
            // order share one switch.
            if (MultiPlayCore.descend)
            {
                System.Object dummy = x;
                x = y;
                y = dummy;
            }
            switch (t_num)
            {
                case 0:
                    return (new CaseInsensitiveComparer()).Compare(((MultiPlayCore.ServerStruct)x).server_name, ((MultiPlayCore.ServerStruct)y).server_name);
                case 1:
                    return (new CaseInsensitiveComparer()).Compare(((MultiPlayCore.ServerStruct)x).world_name, ((MultiPlayCore.ServerStruct)y).world_name);
                case 2:
                    return (new CaseInsensitiveComparer()).Compare(((MultiPlayCore.ServerStruct)x).ride_name, ((MultiPlayCore.ServerStruct)y).ride_name);
                case 3:
                    // Non-string fields such as this one go through the comparer's ordinary value
                    // comparison, not a text comparison.
                    return (new CaseInsensitiveComparer()).Compare(((MultiPlayCore.ServerStruct)x).ride_length, ((MultiPlayCore.ServerStruct)y).ride_length);
                case 4:
                    return (new CaseInsensitiveComparer()).Compare(((MultiPlayCore.ServerStruct)x).ride_time, ((MultiPlayCore.ServerStruct)y).ride_time);
                case 5:
                    return (new CaseInsensitiveComparer()).Compare(((MultiPlayCore.ServerStruct)x).max_riders, ((MultiPlayCore.ServerStruct)y).max_riders);
                case 6:
                {
                    // Brake rank: eddy brake without motor brake is 0, no eddy brake is 1 whatever
                    // the motor flag, eddy plus motor brake is 2. Ascending order therefore lists
                    // eddy-only servers first, then servers without an eddy brake, then servers
                    // with both.
                    int bx = -1;
                    if(((MultiPlayCore.ServerStruct)x).eddy_brake)
                    {
                        if(((MultiPlayCore.ServerStruct)x).motor_brake)
                            bx = 2;
                        else
                            bx = 0;
                    }
                    else
                        bx = 1;

                    int by = -1;
                    if(((MultiPlayCore.ServerStruct)y).eddy_brake)
                    {
                        if(((MultiPlayCore.ServerStruct)y).motor_brake)
                            by = 2;
                        else
                            by = 0;
                    }
                    else
                        by = 1;

                    return (new CaseInsensitiveComparer()).Compare(bx, by);
                }
                case 7:
                {
                    int bx = -1;
                    // server_type true ranks 1 and false ranks 0, so in ascending order false
                    // entries come first.
                    if(((MultiPlayCore.ServerStruct)x).server_type)
                        bx = 1;
                    else
                        bx = 0;

                    int by = -1;
                    if(((MultiPlayCore.ServerStruct)y).server_type)
                        by = 1;
                    else
                        by = 0;

                    return (new CaseInsensitiveComparer()).Compare(bx, by);
                }
                default:
                    return -1;
            }
        }
	}
}
