/*
 * Stores a list of named commands, each a text payload plus an IsWaitForConclusion flag, together
 * with a sort flag. The list starts empty. SetDefaultZVT, SetDefaultMDB and SetDefaultOPI replace
 * it with a preset for one protocol, while SetDefault leaves it untouched and only clears the sort
 * flag. Set takes a copy of another instance's commands, so the two lists share no Command
 * objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUALARA.Configuration.App.Sections
{
    public class CommandEditorConfiguration : IConfigurationSection
    {
        /// <summary>
        /// This is a public field, not a property, and XmlSerializer writes public fields too, so
        /// the list is saved with the section. Set and the preset methods replace the list object,
        /// so a reference taken earlier stops reflecting later changes.
        /// </summary>
        public List<Command> CommandsList;

        /// <summary>
        /// A plain holder with public get and set members, which XmlSerializer needs to write and
        /// read it back.
        /// </summary>
        public class Command
        {
            public string Name { get; set; }
            public string Data { get; set; }
            public bool IsWaitForConclusion { get; set; }
        }

        /// <summary>
        /// Unlike the other sections, this constructor does not call SetDefault, so
        /// SortAlphabetically starts false only through the bool default.
        /// </summary>
        public CommandEditorConfiguration()
        {
            CommandsList = new List<Command>();
        }

        /// <summary>
        /// Leaves CommandsList as it is; getting a preset takes one of the protocol-specific
        /// methods.
        /// </summary>
        public void SetDefault()
        {
            SortAlphabetically = false;
        }

        /// <summary>
        /// Builds new Command objects so that later edits to either instance's commands stay
        /// separate. A null copy or a null copy.CommandsList throws.
        /// </summary>
        public void Set(CommandEditorConfiguration copy)
        {
            CommandsList = copy.CommandsList.Select(c => new Command
            {Name = c.Name, Data = c.Data, IsWaitForConclusion = c.IsWaitForConclusion}).ToList();
            SortAlphabetically = copy.SortAlphabetically;
        }

        /// <summary>
        /// Replaces any current list with twelve ZVT presets. Data is kept as multi-line text, and
        /// the // remarks inside it belong to the string, not to C#. Only the display-text entry
        /// sets IsWaitForConclusion to false.
        /// </summary>
        public void SetDefaultZVT()
        {
            CommandsList = new List<Command>
            {
            new Command
            {
                Name = "logon",
                Data = "0600 ZVT\n" +
                       "[\n" +
                       "  000000 //password\n" +
                       "  DE //config byte\n" +
                       "  0978 //currency code\n" +
                       "  06 TLV\n" +
                       "  [\n" +
                       "     26 TLV[0A02040F 0A02060F 0A02061E 0A0204FF 0A0206D1 0A0206D3] //list of allowed commands\n" +
                       "     10 TLV[1502] //number of collumns and lines\n" +
                       "     27 TLV[ 14 TLV[01]]  //ISO-character-set\n" +
                       "     12 TLV[40] //printer width\n" +
                       "     1F04 TLV[F100] //receipt-parameter\n" +
                       "     1F05 TLV[00] //transaction-parameter\n" +
                       "     40 TLV[C000] //EMV-configuration-parameter\n" +
                       "     1A TLV[0400] //max. length the APDU;\n" +
                       "  ]\n" +
                       "]",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "get status",
                Data = "0501 00",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "reset tid",
                Data = "061B ZVT[\n" +
                       "000000  //password\n" +
                       "2978787879  //tid\n" +
                       "]",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "print system data",
                Data = "061A 00",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "net diagnosis",
                Data = "0670 00",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "factory reset",
                Data = "0FA1 ZVT[0000000255]",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "set language",
                Data = "0830 ZVT[01]",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "reboot",
                Data = "0618 00",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "payment",
                Data = "0601 ZVT[\n" +
                       "19 40         // paykind\n" +
                       "49 0978     // currency code\n" +
                       "04 0000 0000 1700    // amount\n" +
                       "]",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "reconciliation",
                Data = "06500900000006041F260100",
                IsWaitForConclusion = true
            },
            new Command
            {
                Name = "display text",
                Data = "06 e0 ZVT [\n" +
                       " f0  08\n" +
                       " f1  2LV [  TXT[Hello] 20 TXT[World] ]\n" +
                       " F9 01\n" +
                       "]",
                IsWaitForConclusion = false
            },
            new Command
            {
                Name = "payment track2",
                Data = "0601 ZVT [\n" +
                       "1940\n" +
                       "49 0978\n" +
                       "23 2LV [4761739001010010D191220111438825]\n" +
                       "04000000001024\n" +
                       "]",
                IsWaitForConclusion = true
            },
        };
        }

        /// <summary>
        /// Replaces the list with three MDB presets. None of them sets IsWaitForConclusion, so each
        /// keeps the bool default of false.
        /// </summary>
        public void SetDefaultMDB()
        {
            CommandsList = new List<Command>
            {
                new Command
                {
                    Name = "net diagnosis",
                    Data = "17 // 0x10 addr + Extended Functions\n" +
                           "FF // Diagnostics\n" +
                           "A001 // Diagnosis\n" +
                           "00 // Net Diagnosis"
                },
                new Command
                {
                    Name = "vend request",
                    Data = "13 // 0x10 addr + Vending\n" +
                           "00 // VEND REQUEST\n" +
                           "000003E8 // Item Price: 1000\n" +
                           "0005 // Item Number"
                },
                new Command
                {
                    Name = "set pm config",
                    Data = "17 // 0x10 addr + Extended Function\n" +
                            "FF // Diagnostics\n" +
                            "A142 // Set Power Manager Config\n" +
                            "4B // Idle Loop\n" +
                            "10  // wakeup sources + apps amount"
                }
            };

        }

        /// <summary>
        /// OPI has no presets, so the list becomes a new empty one.
        /// </summary>
        public void SetDefaultOPI()
        {
            CommandsList = new List<Command>();
        }

        /// <summary>
        /// Reset to false by SetDefault and copied by Set.
        /// </summary>
        public bool SortAlphabetically { get; set; }
    }
}
