using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Lanvonor.Utility.Messages;
using Lanvonor.Variables;
using Lanvonor.Hardware.Xml;
using Lanvonor.Reporting.Access;
using Lanvonor.Utility;
using Lanvonor.Extensions;
using Lanvonor.Instructions.Utility;

namespace Lanvonor {
	class ExternalHardware : ExternalZipFile {
		#region Public Properties
		/// <summary>
		/// When set, the reference name column and the variable comment column in the listings are
		/// left blank.
		/// </summary>
		public bool IsSuppressDescription { get; set; }
		public bool AutoGenBlank { get; set; }
		#endregion

		#region Public Methods
		public ExternalHardware() {
			IsSuppressDescription = false;
			AutoGenBlank = false;
		}
		#endregion

		#region Process pool methods.
		public override bool Process(DataCache.Data data, List<string> files, MsgFlag flag) {
			string errSource = "";
			if ((data == null) || (files == null)) return (false);

			if (!GroupHeading(files.Count, "Hardware Configuration", files.Count > 0 ? Path.GetDirectoryName(Path.GetFullPath(files[0])) : "", flag)) return (false);

			// Create an Xml Serializer to process the Hardware file.
			XmlSerializer srlzr = new XmlSerializer(typeof(HardwareConfiguration));
			if (srlzr == null) {
				FailedToProcess(errSource, "Failed to prepare for reading a Hardware Configuration file", flag);
				return (false);
			}
			int msgIndent = 2;            // Initial indent within sections. This is where messages by processes are displayed.
			foreach (string hwcFileName in files) {
				string shortFileName = Path.GetFileName(hwcFileName);
				SectionHeading("Processing", hwcFileName, flag, msgIndent);

				// First extract the projects xml settings file as a memory stream for XML deserialization.
				HardwareConfiguration hwcConfig = null;
				// A failed extraction or deserialization has already been reported inside
				// DeserializeXML, so the run just ends here.
				if ((hwcConfig = DeserializeXML(srlzr, hwcFileName, flag, msgIndent)) == null) return (false);

				// Walk the hwcConfig object and form variables out of the contents.
				if (!ProcessHardware(data, hwcConfig, shortFileName, flag, msgIndent + 2)) {
					FailedToProcess(errSource, "Failed to process the Hardware Configuration file", flag);
					return (false);
				}
			}
			GroupFooting(files.Count, "Hardware Configuration", flag);
			return (true);
		}
		#endregion

		#region Private Methods
		private HardwareConfiguration DeserializeXML(XmlSerializer srlzr, string hwcFileName, MsgFlag flag, int indent = 0) {
			string errSource = "";

			// Create a memory stream to fill from the zip content.  Then hand that to the parser
			MemoryStream stream = new MemoryStream();
			// The configuration is the HardwareFileName entry inside the archive; it is extracted
			// into memory and not read from disk.
			if (!ExtractFile(hwcFileName, HardwareFileName, stream)) {
				FailedToProcess(errSource, string.Format("Failed to read the Hardware Configuration file {0}", hwcFileName), flag);
				return (null);
			}
			// Rewinds after extraction so the serializer reads from the first byte.
			stream.Seek(0, SeekOrigin.Begin);

			HardwareConfiguration hwcConfig = null;
			try {
				hwcConfig = (HardwareConfiguration)srlzr.Deserialize(stream);
			}
			catch {
				// Any exception from deserialization is caught and reported as a failure for this
				// file, and null is returned.
				FailedToProcess(errSource, string.Format("Failed to process the Hardware Configuration file {0}", hwcFileName), flag);
				return (null);
			}

			return (hwcConfig);
		}

		private string Indent(int indent) {
			return (new string(' ', indent));
        }

		private bool ProcessHardware(DataCache.Data data, HardwareConfiguration hwcConfig, string fileName, MsgFlag flag, int indent) {
            if (data == null || hwcConfig == null || hwcConfig.RackSystem == null) {
                return (false);
            }
    
            // These fields carry context into the nested rack, slot and module methods, which do
            // not take it as parameters.
            hardwareFilename = fileName;
            msgFlag = flag;
            rackIndent = indent;

            // The first rack that fails stops both loops, so no expansion rack is processed after
            // a failing main rack.
            foreach (IRackBase rack in hwcConfig.RackSystem.Racks) {
                if (!ProcessRack(data, rack)) return (false);
            }
            foreach (IRackBase rack in hwcConfig.RackSystem.ExpansionRacks) {
                if (!ProcessRack(data, rack)) return (false);
            }

            return true;
        }

		private bool ProcessRack(DataCache.Data data, IRackBase rack) {
			int rackNumber = 0;
			// A rack number that does not parse is treated as rack 0, which also skips the blank
			// separator line that precedes every other rack.
			if (!int.TryParse(rack.RackNumber, out rackNumber)) rackNumber = 0;
			if (rackNumber != 0) MsgList.WriteLine(msgFlag, MsgElement.Severity.Normal);

			SubSectionHeading(String.Format("Rack {0} - {1}", rackNumber, rack.CatalogNumber), msgFlag, rackIndent);
			// slotIndent is also read by ProcessModule when it recurses into nested slots, so it
			// has to be set before ProcessSlots runs.
			slotIndent = rackIndent + 2;
			MsgList.WriteLine(msgFlag, MsgElement.Severity.Normal);

            MsgList.WriteLine(msgFlag, MsgElement.Severity.Normal, String.Format("{0}Slot  Card Type", Indent(slotIndent)));
            if (!ProcessSlots(data, rackNumber, Indent(slotIndent), rack.Slots)) {
                return false;
            }

			return true;
		}

		private bool ProcessSlots(DataCache.Data data, int rackNum, string slotPrefix, System.Collections.Generic.List<Slot> Slots) {
			// Slot numbers count every slot position, empty ones included, so a module in the
			// fourth slot is slot 3 even when the earlier slots are empty.
			int slotNumCtr = 0;
			// Set once a submodule or connector has been listed, so the next populated slot starts
			// with a blank line; empty slots pass false and leave it set.
			bool leadingSpace = false;
			foreach (Slot slot in Slots) {
				if (slot.Module != null) {
					string slotStr = string.Format("{0}{1}", slotPrefix, slotNumCtr);

					SlotListing(2, slotStr, slot.Module.CatalogNumber, leadingSpace, msgFlag);
					leadingSpace = false;
					// The module's slotDef is "rack.slot", for example "1.3" for rack 1 slot 3;
					// its submodules become "1.3.0" and "1.3.1", and connector modules follow the
					// same pattern.
					if (!ProcessModule(data, rackNum, slotNumCtr, string.Format("{0}.{1}", rackNum, slotNumCtr), ModuleType.Direct, slot.Module, ModuleClass.Main, 2)) {
						if (msgFlag.Error) Console.Out.Flush();
						return false;
					}

					// Add submodules
					int subModCtr = 0;
					foreach (Module subSlot in slot.Module.Modules) {
						slotStr = string.Format("{0}{1}.{2}", slotPrefix, slotNumCtr, subModCtr);
						SlotListing(8, slotStr, subSlot.CatalogNumber, false, msgFlag, false);
						if (!ProcessModule(data, rackNum, slotNumCtr, string.Format("{0}.{1}.{2}", rackNum, slotNumCtr, subModCtr), ModuleType.SubModule, subSlot, ModuleClass.Sub, 2)) {
							if (msgFlag.Error) Console.Out.Flush();
							return false;
						}
						leadingSpace = true;
						subModCtr += 1;
					}
					int connCtr = 0;
					foreach (Connector conn in slot.Module.Connectors) {
						// Connectors with no module or the SBADummy catalog number are skipped and
						// do not advance connCtr, so numbering covers only the connector modules
						// actually processed.
						if (conn.Module != null && conn.Module.CatalogNumber != SBADummy) {
							slotStr = string.Format("{0}{1}.{2}", slotPrefix, slotNumCtr, connCtr);
							SlotListing(8, string.Format("{0}.{1}", rackNum, slotStr), conn.Module.CatalogNumber, false, msgFlag, false);
							if (!ProcessModule(data, rackNum, slotNumCtr, string.Format("{0}.{1}.{2}", rackNum, slotNumCtr, connCtr), ModuleType.Networked, conn.Module, ModuleClass.Conn, 4)) {
								if (msgFlag.Error) Console.Out.Flush();
								return false;
							}
							leadingSpace = true;
							connCtr += 1;
						}
					}
				}
				else {
					// An empty slot is listed by its number only.
					SlotListing(2, string.Format("{0}{1}", slotPrefix, slotNumCtr), null,false, msgFlag, true);
				}
				slotNumCtr += 1;
			}
			return true;
		}

		private string AutoDescription(string slotStr, Module module) {
			if (!AutoGenBlank) {
				return string.Format("** Auto-generated variable from hardware configuration: Rack/Slot/Module {0} {1} ", slotStr, module.CatalogNumber);
			}
			else
				return (string.Empty);
		}

        /// <summary>
        /// Creates variables for each reference area declared in the module's Settings or Data
        /// Areas groups, then recurses into any nested slots. Returns false when a reference cannot
        /// give a proper address or length, when an address group is not one of those handled, when
        /// adding a variable fails, or when the recursion fails.
        /// </summary>
        private bool ProcessModule(DataCache.Data data, int rackNum, int slotNum, string slotDef, ModuleType mtype, Module module, ModuleClass mclass, int offset) {
            string errSource = "";
            MsgList msgs = new MsgList();

            if ((data == null) || (module == null)) return (false);

            foreach (Lanvonor.Hardware.Xml.Group group in module.Groups) {
                // Find certain desired groups to place in the memory blocks
                if (RefGroups.Contains(group.Name)) {
                    List<string> refAreas = new List<string>();
                    List<string> refLen = new List<string>();
                    List<string> refNames = new List<string>();

                    // Reference values and names are gathered in step, and the i-th reference is
                    // later paired with the i-th length purely by their order in the group.
                    foreach (Parameter param in group.Parameters) {
                        switch (param.ClassID) {
                            case SettingReference:
                                refAreas.Add(param.Value);
                                refNames.Add(param.Name);
                                break;
                            case SettingRefLength:
                                refLen.Add(param.Value);
                                break;
                        }
                    }

                    // A group is used only when it has as many lengths as references and at least
                    // one of each; otherwise it is skipped without a message.
                    if (refAreas.Count == refLen.Count && refAreas.Count > 0) {
                        for (int i = 0; i < refAreas.Count; i++) {
                            string refAreaBase = Address.Proper(refAreas[i]);
                            if (refAreaBase == null) return (false);

                            int refLenInt = 0;
                            if (!int.TryParse(refLen[i], out refLenInt)) return (false);

                            // A length below 1 lists nothing and creates nothing for that
                            // reference.
                            if (refLenInt >= 1) {
                                // Splits the address into its non-digit section and its starting
                                // number, for example "ABC12" into ABC and 12, so each later
                                // address can be formed by adding to the start.
                                Match matchref = Addrex.Match(refAreas[i]);
                                if (!matchref.Success) return (false);  // Only here because it would be an internal code error.

                                string refSection = matchref.Groups["Section"].ToString();    // Everything except the numeric part
                                int refStart = int.Parse(matchref.Groups["Start"].ToString());  // Numeric part only

                                Address.MArea dataArea = Address.MapArea(refSection);
                                Address.MSize dataSize = Address.MapSize(dataArea);
                                Address.MGroup dataGroup = Address.MapGroup(dataArea);
                                if (dataSize == Address.MSize.Undefined) return (false);    // Only here because it would be an internal code error.
                                bool isBit = (dataSize == Address.MSize.Bit);               // Will be either bit or whole word (16)
                                // incr turns variable bit sizes into address counts below: one bit
                                // per address in a bit area, RegisterWidth bits per address
                                // otherwise.
                                int incr = isBit ? 1 : SizedData.RegisterWidth;             // As above
                                string refListing = String.Format("{0}{1,-4}{2,10}  {3,3}  {4,-9}  {5,25} {6}",
                                    new String(' ', offset + 10),
                                    mclass,
                                    Address.Proper(string.Format("{0}{1}", refSection, refStart)),
                                    refLenInt,
                                    isBit ? "BOOL" : "WORD",
                                     ' ',
                                    IsSuppressDescription ? string.Empty : refNames[i]);

                                MsgList.WriteLine(msgFlag, MsgElement.Severity.Normal, string.Empty, refListing);

                                // Within a reference create new variables for references that haven't been defined already.  Rely on database sort.
                                int overflow = 0;
                                // overflow counts the following addresses still covered by a
                                // variable found at an earlier address; those addresses are
                                // neither listed nor given new variables.
                                for (int j = 0; j < refLenInt; j++) {
                                    if (overflow > 0) {
                                        overflow -=  1;             // Try to figure out how many banks are covered by a larger data item
                                    }
                                    else {
                                        // Add a new variable only if the specific address isn't already there.
                                        string refaddr = Address.Proper(refSection, refStart + j);
                                        if (refaddr == null) return (false);

                                        List<Variable> vars = data.ByAddr(refaddr);
                                        if (vars != null) {
                                            // Collect overflow so we don't look for new variables on addresses covered by an above one.
                                            int expectedOverflow = 0;
                                            foreach (Variable var in vars) {
                                                // Only non-array variables extend coverage, and the
                                                // widest one at the address decides how far.
                                                if (!var.DataType.IsArray) expectedOverflow = Math.Max(expectedOverflow, var.DataType.SizedData.BitSize);
                                                string varListing = String.Format("{0}{1,10}       {2,-12}  {3,-24}  {4}",
                                                               new String(' ', offset + 14),
                                                               var.Address.Value,
                                                               var.DataType.FullType,
                                                               var.Name.Value,
                                                               IsSuppressDescription ? string.Empty : var.Comment);

                                                MsgList.WriteLine(msgFlag, MsgElement.Severity.Normal, string.Empty, varListing);
                                            }

                                            // With incr 16, a 32-bit variable gives 32/16-1 = 1
                                            // skipped address and a 16-bit one gives 0; in a bit
                                            // area a 16-bit variable gives 16/1-1 = 15.
                                            overflow = Math.Max((expectedOverflow / incr) - 1, 0);
                                        }
                                        else {
                                            // The address didn't match an existing variable.
                                            string shortTagName = refaddr.Substring(1);
                                            // The new name is the proper address without its first
                                            // character; the class follows the address group, with
                                            // Input and Output kept and System, Memory and
                                            // Symbolic becoming Global.
                                            Variable.Class newClass = Variable.Class.Unknown;
                                            switch (dataGroup) {
                                                case Address.MGroup.Input:
                                                    newClass = Variable.Class.Input;
                                                    break;
                                                case Address.MGroup.Output:
                                                    newClass = Variable.Class.Output;
                                                    break;
                                                case Address.MGroup.System:
                                                case Address.MGroup.Memory:
                                                case Address.MGroup.Symbolic:
                                                    newClass = Variable.Class.Global;
                                                    break;
                                                default: return false;      // Only here because it would be an internal code error.
                                            }

                                            // If there isn't a pre-existing variable of the same name then use that name as is.  
                                            // But if the pre-existing exists then we need to find a similar name that hasn't been used.
                                            Variable predef = data.ByName(shortTagName);
                                            if (predef != null) {
                                                // On a name clash "**" is tried first, then the
                                                // symbols after Shuffle, each appended onto the
                                                // previous candidate, so the name grows from "X**"
                                                // to "X**" plus one symbol and so on. The loop ends
                                                // at the first unused name or after all twelve
                                                // suffixes.
                                                List<string> renamers = new List<string> { "!", "@", "#", "$", "%", "&", "+", "-", "=", "~", ":" };
                                                renamers.Shuffle();
                                                renamers.Insert(0, "**");

                                                // Find a name that's not already taken.
                                                string newChoice = shortTagName;
                                                do {
                                                    newChoice = string.Format("{0}{1}", newChoice, renamers[0]);
                                                    renamers.RemoveAt(0);
                                                } while (data.ByName(newChoice) != null && renamers.Count > 0);

                                                // And replace the tentatively to be defined variable name with the new equivalent.
                                                string msg = String.Format("In Hardware {0}, Wanted to create new variable {1} at address {2}, but found pre-existing variable {3} at address {4}.  So changing the new variables name to {5} to avoid conflict",
                                                            hardwareFilename, shortTagName, refaddr, shortTagName, predef.Address.Value.ToString(), newChoice);
                                                // The rename is written at error severity, but
                                                // processing continues under the new name.
                                                MsgList.WriteLine(msgFlag, MsgElement.Severity.Error, errSource, msg);
                                                shortTagName = newChoice;
                                            }

                                            // Fill in a details for the new variable.
                                            Variable newVar = new Variable(shortTagName, 
                                                                            refaddr,
                                                                            isBit ? "BOOL" : "WORD",
                                                                            DataType.TypeClass.Standard,
                                                                            AutoDescription(slotDef, module),
                                                                            Variable.Source.Hardware,
                                                                            hardwareFilename,
                                                                            newClass,
                                                                            Variable.Generation.AutoGenerated);

                                            // The listing line and any add failure are collected
                                            // in a local list so they are displayed together.
                                            msgs.Clear();
                                            string varListing2 = String.Format("{0}{1,10}       {2,-12}  {3,-24}  {4}",
                                                            new String(' ', offset + 14),
                                                            newVar.Address.Value,
                                                            newVar.DataType.FullType,
                                                            newVar.Name.Value,
                                                            IsSuppressDescription ? string.Empty : newVar.Comment);

                                            msgs.Add(MsgElement.Severity.Normal, varListing2);

                                            bool good = data.AddVar(newVar);
                                            if (!good) {
                                                string msg = string.Format("In Hardware {0}, Failed to add {1} at address {2} to list of variables", hardwareFilename, newVar.Name.Value.ToString(), newVar.Address.Value);
                                                msgs.Add(MsgElement.Severity.Error, errSource, msg);
                                            }
                                            msgs.Display(0, msgFlag);
                                            if (!good) {
                                                // On an add failure the messages are flushed and the
                                                // whole module fails.
                                                msgs.Flush();
                                                return (false);
                                            }
                                        }//endif variable doesn't exist -- create it.
                                    }//endif create this variable
                                }//endfor walk to number of references only.

                                // Clear section.
                                MsgList.WriteLine(msgFlag, MsgElement.Severity.Normal, string.Empty, string.Empty);
                            }//endif we have one or more variables to add
                        }//end for create a variable for each reference
                    }
                }//endif something we care about
            }//endfor search all params for ones we care about

            // Now go through any sub-modules and add variables for their references.
            if (module.Slots.Count > 0) {
                // Nested slots keep the rack number and are listed under this slot's number, so
                // with slotNum 3 they show as 3.0, 3.1 and so on.
                if (!ProcessSlots(data, rackNum, string.Format("{0}{1}.", Indent(slotIndent), slotNum), module.Slots)) return (false);
            }
            return (true);
        }

        /// <summary>
        /// Writes one slot line: slot string and catalog number, the catalog alone when
        /// displaySlotNum is false, or just the slot string for a missing or PLACEHOLDER catalog,
        /// which becomes a blank line when the slot number is also hidden. offset + 1 spaces lead
        /// the text, and leadingLine writes a blank line first.
        /// </summary>
        private void SlotListing(int offset, string slotNumStr, string catalogNum, bool leadingLine, MsgFlag flag, bool displaySlotNum = true) {
			if (leadingLine) MsgList.WriteLine(flag, MsgElement.Severity.Normal);

			if (catalogNum != null && catalogNum != PlaceHolder) {
				if (displaySlotNum) MsgList.WriteLine(flag, MsgElement.Severity.Normal, String.Format("{0}{1}   {2}", new String(' ', offset + 1), slotNumStr, catalogNum));
				else MsgList.WriteLine(flag, MsgElement.Severity.Normal, String.Format("{0}     {1}", new String(' ', offset + 1), catalogNum));
			}
			else {
				if (displaySlotNum) MsgList.WriteLine(flag, MsgElement.Severity.Normal, String.Format("{0}{1}", new String(' ', offset + 1), slotNumStr));
				else MsgList.WriteLine(flag, MsgElement.Severity.Normal);
			}
		}
		#endregion

		#region Members
		/// <summary>
		/// Name of the configuration entry extracted from each archive.
		/// </summary>
		private const string HardwareFileName = "HardwareConfiguration.xml";
		private const string PlaceHolder = "PLACEHOLDER";
		private const string SBADummy = "SBADummy";
		private const string Settings = "Settings";
		private const string DataAreas = "Data Areas";
		private const string SettingReference = "reference";
		private const string SettingRefLength = "ref_length";
		/// <summary>
		/// Only parameter groups with these names are searched for reference areas.
		/// </summary>
		private HashSet<string> RefGroups = new HashSet<string> { Settings, DataAreas };    // The groups of parameters we care about on a module.
		private Regex Addrex = new Regex(@"^(?<Section>[^0-9]+)(?<Start>[0-9]+)$", RegexOptions.IgnoreCase);	  // Used break an address into its parts.
		private string hardwareFilename = string.Empty;
		private int rackIndent;	// Carries indents from one function to another.
		private int slotIndent;	// Carries indents from one function to another.
		private MsgFlag msgFlag;
		/// <summary>
		/// Formatted by name into the four-character class column of the reference listing.
		/// </summary>
		private enum ModuleClass { Main, Sub, Conn }; // Do not change the order.
		private enum ModuleType { Direct, SubModule, Networked };
		#endregion
	}
}
