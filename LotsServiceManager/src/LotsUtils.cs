/*
 * Loads lookup tables into dictionaries and rewrites instruction text by replacing words with
 * their expansions. Three loaders read ID and text pairs for drug shape, colour and marking,
 * skipping rows whose text is null. A fourth loader reads sig codes with their instructions, and
 * translateLotsSig uses that dictionary to expand an instruction word by word. None of these
 * methods catch exceptions, so query and read errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using System.Data.OleDb;
using System.Data;

namespace LotsService.Manager
{
    public class LotsUtils
    {
        /// <summary>
        /// Column 0 is read as Int32 and column 1 as a string. A null ID makes GetInt32 throw and a
        /// repeated ID makes Add throw, so IDs must be non-null and unique.
        /// </summary>
        public static Dictionary<int, String> loadLotsDrugShape(OleDbConnection lotsconn)
        {
            Dictionary<int, String> shapes = new Dictionary<int, String>();
            String selectStmt = @"select ShapeID, Shape from DescShape";

            OleDbCommand cmd = lotsconn.CreateCommand();
            cmd.CommandText = selectStmt;

            OleDbDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                int ID = reader.GetInt32(0);
                if (!reader.IsDBNull(1))
                {
                    String shape = reader.GetString(1);
                    shapes.Add(ID, shape);
                }
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return shapes;
        }

        /// <summary>
        /// Same pattern as the shape loader, over ColourID and Colour, with the same non-null,
        /// unique ID requirement.
        /// </summary>
        public static Dictionary<int, String> loadLotsDrugColour(OleDbConnection lotsconn)
        {
            Dictionary<int, String> colours = new Dictionary<int, String>();
            String selectStmt = @"select ColourID, Colour from DescColour";

            OleDbCommand cmd = lotsconn.CreateCommand();
            cmd.CommandText = selectStmt;

            OleDbDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                int ID = reader.GetInt32(0);
                if (!reader.IsDBNull(1))
                {
                    String colour = reader.GetString(1);
                    colours.Add(ID, colour);
                }
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return colours;
        }

        /// <summary>
        /// Same pattern again for MarkingID and Marking.
        /// </summary>
        public static Dictionary<int, String> loadLotsDrugMarking(OleDbConnection lotsconn)
        {
            Dictionary<int, String> markings = new Dictionary<int, String>();
            String selectStmt = @"select MarkingID, Marking from DescMarking";

            OleDbCommand cmd = lotsconn.CreateCommand();
            cmd.CommandText = selectStmt;

            OleDbDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                int ID = reader.GetInt32(0);
                if (!reader.IsDBNull(1))
                {
                    String marking = reader.GetString(1);
                    markings.Add(ID, marking);
                }
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return markings;
        }

        /// <summary>
        /// Splits on single spaces, so consecutive spaces produce empty words that pass through
        /// unchanged. With a dictionary from loadLotsSigs, matching uses the default case-sensitive
        /// comparer. For example, with {"BD": "twice daily"}, "1 BD" becomes "1 twice daily".
        /// </summary>
        public static String translateLotsSig(Dictionary<String, String> sigs, String instruction)
        {
            StringBuilder result = new StringBuilder();
            String[] words = instruction.Split(' ');
            foreach (String s in words)
            {
                if (sigs.ContainsKey(s))
                {
                    result.Append(sigs[s]);
                }
                else
                {
                    result.Append(s);
                }
                // A space follows every word, and the final Trim removes the trailing one along
                // with any leading or trailing spaces from the input.
                result.Append(" ");
            }
            return result.ToString().Trim();
        }

        public static Dictionary<String, String> loadLotsSigs(OleDbConnection fredconn)
        {
            Dictionary<String, String> sigs = new Dictionary<String, String>();
            String selectStmt = @"select sigcode, SigInstruction from Sig";

            OleDbCommand cmd = fredconn.CreateCommand();
            cmd.CommandText = selectStmt;

            OleDbDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                // Rows with a null code or instruction are skipped. Both values are trimmed, so
                // keys match words split from instructions without padding.
                if (!reader.IsDBNull(0) && !reader.IsDBNull(1))
                {
                    String code = reader.GetString(0).Trim();
                    String sig = reader.GetString(1).Trim();
                    // Unlike the other loaders, a duplicate code does not throw: the later row
                    // overwrites the earlier one.
                    if (sigs.ContainsKey(code))
                    {
                        sigs[code] = sig;
                    }
                    else
                    {
                        sigs.Add(code, sig);
                    }
                }
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return sigs;
        }
    }
}
