/*
 * Propagates access status across the variables held in a Data cache, writing a trace of each step
 * through MsgList. Process runs six passes in a fixed order over the shared Data. First, elements
 * of indirectly addressed arrays are pointed at another array's elements, and array definitions
 * pass their access to their elements. Next, chained variables are linked to their parents, and
 * access flows up address chains and back down child lists. Then multi-slot PLC-addressed
 * variables pass access to variables sharing their slots, and finally array definitions take in
 * the access common to their elements. Most lookup failures are logged and skipped, and Process
 * stops at the first pass that returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lanvonor.DataCache;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;
using Lanvonor.Utility;
using Lanvonor.Analysis.Utility;

namespace Lanvonor.Analysis.Sections
{
	/// <summary>
	/// Handles propagating simulate access down to children that otherwise don't get simulate acess
	/// </summary>
	class Propagation
	{
		/// <summary>
		/// Shared variable store that every pass reads and mutates in place, so each pass sees the
		/// changes made by the passes before it.
		/// </summary>
		private Data _data;
		/// <summary>
		/// Flag handed to every MsgList call; it is never null after construction.
		/// </summary>
		private MsgFlag _flag;

		public Propagation(Data data, MsgFlag flag)
		{
			_data = data;

			// A null flag is replaced by MsgFlag(false) so later MsgList calls always receive a
			// flag.
			if (flag == null) flag = new MsgFlag(false);
			_flag = flag;
		}

		public bool Process()
		{
			string me = "";
			var indent = 0;

			Separators.GenericSection(_flag, Separators.Type.Group, 0, 2, "Chaining and Propagating variable status");

			// Runs first so elements of indirectly addressed arrays already hold addresses when
			// VarChains follows address references upward.
			if(!ExtendArrayAddresses(indent + 2))
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining and Propagation, Failed to extend the array addresses");
				return false;
			}

			if(!ArrayDefToElements(indent + 2))
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining and Propagation, Failed to propagate the array definition values to the elements");
				return false;
			}

			// Must come before VarChains, because ToChildren walks the Children lists that this
			// pass fills through AddChild.
			if(!VarChainProcess(indent + 2))
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining and Propagation, Failed to chain the var chains");
				return false;
			}

			if(!VarChains(indent + 2))
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining and Propagation, Failed to propagate the var chains");
				return false;
			}

			// Passing true makes MappedAddresses accumulate access into the sub-variables it finds
			// instead of only listing them.
			if(!MappedAddresses(_flag, /*isPropogate*/ true, indent + 2))
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining and Propagation, Failed to propagate the mapped addresses");
				return false;
			}

			// Runs last so each array definition takes in element access as changed by all earlier
			// passes.
			if(!ArrayElelementToDef(indent + 2))
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining and Propagation, Failed to propagate the array element values to the definitions");
				return false;
			}

			MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
			MsgList.WriteLine(_flag, MsgElement.Severity.Normal, "Finished chaining and propagating variables");

			return true;
		}

		/// <summary>
		/// Element names come from Name.GetOffset with one index for 1-dimensional arrays or two
		/// for 2-dimensional ones; for example, Dim1 of 3 gives indices 0, 1 and 2, so three
		/// PropogateVar calls. Any other dimension count returns false at once, which also stops
		/// Process.
		/// </summary>
		private bool ArrayDefToElements(int indent)
		{
			string me = "";
			var indent0 = new string(' ', indent + 2);
			var indent1 = new string(' ', indent + 5);

			MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
			Separators.GenericSection(_flag, Separators.Type.Section, indent, 2, "Propagating array definition status values down to array elements", false);

			var allPropogated = true;
			// Starting true skips the blank separator before the first array; after that, every
			// array block is preceded by a blank line.
			var wroteHeader = true;
			var vars = _data.Variables.Values.Where(vv => vv.DataType.IsArray);
			foreach(var varr in vars)
			{
				if (!wroteHeader)
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
				}
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}{1} {2} {3}", indent0, varr.Name.Value, varr.DataType.FullType, varr.Access.Dump(false));
				if (varr.DataType.Dimensions == 1)
				{
					for(var i = 0; i < varr.DataType.Dim1; ++i)
					{
						var arrayFieldName = varr.Name.GetOffset(i);
						// PropogateVar returns false once it has updated an element, so
						// allPropogated stays true only if no element name was found at all.
						allPropogated &= PropogateVar(varr, arrayFieldName, indent1);
					}
				}
				else if (varr.DataType.Dimensions == 2)
				{
					for(var i = 0; i < varr.DataType.Dim1; ++i)
					{
						for (var j = 0; j < varr.DataType.Dim2; ++j)
						{
							var arrayFieldName = varr.Name.GetOffset(i, j);
							allPropogated &= PropogateVar(varr, arrayFieldName, indent1);
						}
					}
				}
				else
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Propagating Array Values To All Elements, Trying to propagate array {0} but dimensions are wrong {1}", varr.Name.Value, varr.DataType.Dimensions);
					return false;
				}
				wroteHeader = false;
			}
			
			if(allPropogated)
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, "(Nothing to propagate)");
			}

			return true;
		}

		/// <summary>
		/// Looks up the target by name and accumulates the source access into it. It returns false
		/// after an update and true when the name is not found (an error is logged), which lets the
		/// caller AND the results into its "nothing propagated" flag.
		/// </summary>
		private bool PropogateVar(Variable fromVar, string toVarName, string padding)
		{
			string me = "";
			var toVar = _data.ByName(toVarName);
			if (toVar != null)
			{
				// The copy is taken before Accumulate so the log line can show old OR source =
				// new.
				var oldAccess = new Access(toVar.Access);
				toVar.Access.Accumulate(fromVar.Access);
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}=> {1}  {2} OR {3} = {4}", padding, toVar.Name.Value, oldAccess.Dump(false), fromVar.Access.Dump(false), toVar.Access.Dump(false));
				return false;
			}

			MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Propagate Variable, Can't find Variable {0}", toVarName);
			return true;
		}

		private bool ArrayElelementToDef(int indent)
		{
			string me = "";
			var indent0 = new string(' ', indent);
			var indent1 = new string(' ', indent + 4);
			var indent2 = new string(' ', indent + 7);

			// Propogate Array elements to array definition before unwinding arrays
			Separators.GenericSection(_flag, Separators.Type.Section, indent, 2, "Propagating array element status values up to array definition");

			MsgList.WriteLine(_flag, MsgElement.Severity.Normal);

			var allPropogated = true;
			var succeeded = true;
			var vars = _data.Variables.Values.Where(vv => vv.DataType.IsArray);
			foreach(var ap in vars)
			{
				// Fresh per array; if no element is found it is accumulated into the definition
				// unchanged.
				var topAccess = new Access();
				var firstTime = true;
				// Elements are reached through DataType.Offset over a flat index from 0 to
				// BaseCount - 1.
				for(var index = 0; index < ap.DataType.BaseCount; ++index)
				{
					var elName = ap.DataType.Offset(ap.Name.Value, index);
					var vElement = _data.ByName(elName);
					if (vElement == null)
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Propagating Array Values From Elements, Can't find variable {0}", elName);
						succeeded = false;
						continue;
					}

					// The first element found seeds topAccess with Set, and later ones are
					// combined with And, so only access shared by every found element reaches the
					// definition.
					if(firstTime)
					{
						topAccess.Set(vElement.Access);
						firstTime = false;
					}
					else
					{
						topAccess.And(vElement.Access);
					}

					// Cleared as soon as any element exists; missing elements are skipped, logged,
					// and make the pass return false.
					allPropogated = false;
				}

				var oldApAccess = new Access(ap.Access);
				ap.Access.Accumulate(topAccess);

				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}{1} {2} {3} OR {4} = {5} ", indent1, ap.Name.Value, ap.DataType.FullType, oldApAccess.Dump(false), topAccess.Dump(false), ap.Access.Dump(false));
			}

			if(allPropogated)
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, "(Nothing to propagate)");
			}

			return succeeded;
		}

		/// <summary>
		/// For arrays whose address names another variable, gives each element without an address
		/// the name of the matching element of that target, in order of the address text. The
		/// method returns true in every case; failed lookups are logged and skipped.
		/// </summary>
		private bool ExtendArrayAddresses(int indent)
		{
			string me = "";
			var indent0 = new string(' ', indent + 2);
			var indent1 = new string(' ', indent + 4);

			Separators.GenericSection(_flag, Separators.Type.Section, indent, 2, "Extending array non-numeric addresses down to array elements");

			// Get a list of the arrays that do have indirect address
			var arrayList = _data.Variables.Values.Where(vv => vv.DataType.IsArray && vv.HasAddressIndirect).OrderBy(vv => vv.Address.Value);

			var matchFound = false;
			foreach(var arrayIndirect in arrayList)
			{
				// Find the variable whose addresses get referenced.
				var arrayOutputVar = _data.ByName(arrayIndirect.Address.Value);
				if(arrayOutputVar == null)
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Extending Array Non-Numeric Addresses, Couldn't find variable {0} address details ({1})", arrayIndirect.Name.Value, arrayIndirect.Address.Value);
					continue;
				}

				var slotOffset = 0;	// This will inscrease in the case where the array reference is to an array element like Src1 = Src  to show it starts with a plus-n-slot-number offset after the base address
				if (arrayOutputVar.IsElement)
				{
					// This means the reference addresses are not 0 based.  Need to skip by the slot, so they are the expected number.
					var elementName = arrayOutputVar.Name.Value;
					// An element target is replaced by its base array, and slotOffset becomes the
					// element's position in it. Example: if the target is the element at position
					// 2, indirect element 0 maps to position 2 and element 1 to position 3.
					arrayOutputVar = _data.ByName(arrayOutputVar.Name.Base);
					if (arrayOutputVar == null)
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Extending Array Non-Numeric Addresses, Couldn't find variable {0} address definition details", arrayIndirect.Name.Value);
						continue;
					}

					slotOffset = arrayOutputVar.DataType.Offset(elementName);
				}

				MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "    {0} {1} address should be {2}", arrayIndirect.Name.Value, arrayIndirect.DataType.FullType, arrayIndirect.Address.Value);
				for(var index = 0; index < arrayIndirect.DataType.BaseCount; ++index)
				{
					var arrIndName = arrayIndirect.DataType.Offset(arrayIndirect.Name.Value, index);
					var arrOutName = arrayOutputVar.DataType.Offset(arrayOutputVar.Name.Value, slotOffset + index);

					var subVar = _data.ByName(arrIndName);
					if(subVar == null)
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Extending Array Non-Numeric Addresses, Could not find variable {0}", arrIndName);
						continue;
					}

					// An element that already has a non-empty address keeps it, so explicit
					// per-element addresses win over the extension.
					if(subVar.HasAddressAny && subVar.Address != null && subVar.Address.Value != null && subVar.Address.Value.Length > 0)
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "      {0} Address already is {1}.  Will not change", arrIndName, subVar.Address.Value);
						continue;
					}

					MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "      {0} Address {1} {2}", arrIndName, (subVar.Address != null) ? "updated to" : "set to", arrOutName);
					// An existing Address object is updated in place; only a missing one is
					// replaced by a new object.
					if(subVar.Address != null)
					{
						subVar.Address.Update(arrOutName, false);
					}
					else
					{
						subVar.Address = new Address(arrOutName, false);
					}
				}

				MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
				matchFound = true;
			}

			if(!matchFound)
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}(No arrays needed their non-numeric addresses extended)", indent0);
			}

			return true;
		}

		/// <summary>
		/// Links each variable whose address is chained to its parent. Only non-array variables
		/// receive a link through AddChild; for array variables the parent is examined and the
		/// outcome logged, but no child is added. Returns true in every case.
		/// </summary>
		private bool VarChainProcess(int indent)
		{
			string me = "";
			Separators.GenericSection(_flag, Separators.Type.Section, indent, 2, "Chaining variables to their parent variable");

			var indent0 = new string(' ', indent + 2);
			var noOut = true;
			var addrGets = _data.Variables.Where(kvp => kvp.Value.Address.IsChained);
			foreach(var addrGet in addrGets)
			{
				noOut = false;
				var simpGetVar = addrGet.Value;
				if (!simpGetVar.DataType.IsArray)
				{
					// The parent name passes through Name.Proper before lookup, whereas the array
					// branch below looks up the raw address value.
					var simpParVar = _data.ByName(Name.Proper(simpGetVar.Address.Value, false));
					if(simpParVar != null)
					{
						simpParVar.AddChild(simpGetVar);
						MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}Simple: {1} => {2}", indent0, simpGetVar.Name.Value, simpParVar.Name.Value);
					}
					else
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to simple chain {0} but can't find its parent {1}", simpGetVar.Name.Value, simpGetVar.Address.Value);
					}
					continue;
				}

				var arrGetVar = _data.ByName(simpGetVar.Address.Value);
				if(arrGetVar != null)
				{
					if (arrGetVar.IsElement)
					{
						// Splits an element name such as Src[3] into baseName Src and baseIndex 3;
						// the greedy baseName means A[1][2] splits into A[1] and 2.
						var match = Regex.Matches(arrGetVar.Name.Value, @"(?<baseName>.+)\[(?<baseIndex>[0-9]+)\]", RegexOptions.IgnoreCase);
						if (match.Count > 0)
						{
							var fullName = match[0].Groups["baseName"].ToString();
							var fullIndex = match[0].Groups["baseIndex"].ToString();
							var baseIndex = 0;
							var success = int.TryParse(fullIndex, out baseIndex);
							if (!success)
							{
								MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} to an array parent {1}, but failed to get the base index", simpGetVar.Name.Value, arrGetVar.Name.Value);
							}
							else
							{
								// This lookup confirms that the base array exists before the
								// mapping is logged.
								var origVar = _data.ByName(fullName);
								if (origVar == null)
								{
									MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} to an array parent {1}, but failed to get the base name {2}", simpGetVar.Name.Value, arrGetVar.Name.Value, fullName);
								}
								else
								{
									MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}Array: {1} => {2} (actual mapping continues through additional array elements)", indent0, simpGetVar.Name.Value, arrGetVar.Name.Value);
								}
							}
						}
						else
						{
							MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} to an array parent {1}, but failed to split the parent name", simpGetVar.Name.Value, arrGetVar.Name.Value);
						}
					}
					else if (arrGetVar.DataType.IsArray)
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} to an array parent {1} from array base is not implemented yet", simpGetVar.Name.Value, arrGetVar.Name.Value);
					}
					else if (!arrGetVar.Address.IsChained)
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} to an PLC Address parent {1} is not implemented yet", simpGetVar.Name.Value, arrGetVar.Name.Value);
					}
					else
					{
						MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} to parent {1}, but parent does not have an address that can be indexed", simpGetVar.Name.Value, arrGetVar.Name.Value);
					}
				}
				else
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Error, me, "In Chaining Variables, Trying to array chain {0} but can't find its parent {1}", simpGetVar.Name.Value, simpGetVar.Address.Value);
				}
			}

			if(noOut)
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}(Nothing to chain)", indent0);
			}

			return true;
		}

		/// <summary>
		/// First, every leaf pushes its access up its address chain through ToParent; then every
		/// origin pushes its access down its child tree through ToChildren. Running upward first
		/// means an origin already carries its descendants' access when it is pushed down.
		/// </summary>
		private bool VarChains(int indent)
		{
			var indent0 = new string(' ', indent);
			var indent1 = new string(' ', indent + 2);
			var indent2 = new string(' ', indent + 4);

			Separators.GenericSection(_flag, Separators.Type.Section, indent, 2, "Propagating variable status up and down chains");

			bool noOutB = true;
			bool noOutF = true;
			var leaves = _data.Variables.Where(kvp => kvp.Value.IsLeaf);
			var firstB = true;
			foreach(var thisKVP in leaves)
			{
				noOutB = false;
				if (firstB)
				{
					Separators.GenericSection(_flag, Separators.Type.SubSection, indent + 2, 2, "Child to Parent");
				}
				var thisVar = thisKVP.Value;

				// Write instead of WriteLine lets ToParent append " => parent" segments to the
				// same line, and the WriteLine after the call ends it.
				MsgList.Write(_flag, MsgElement.Severity.Normal, null, "{0}{1}", indent2, thisVar.Name.Value);
				if(!ToParent(thisVar))
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
					return false;
				}

				MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
				firstB = false;
			}
			if(firstB && !noOutB)
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
			}

			var origins = _data.Variables.Where(kvp => kvp.Value.IsOrigin);
			var firstF = true;
			foreach(var thisKVP in origins)
			{
				noOutF = false;
				if (firstF)
				{
					Separators.GenericSection(_flag, Separators.Type.SubSection, indent + 2, 2, "Parent To Child");
				}
				var thisVar = thisKVP.Value;

				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}{1}", indent2, thisVar.Name.Value);
				if(!ToChildren(indent+6, thisVar, thisVar))
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
					return false;
				}

				MsgList.WriteLine(_flag, MsgElement.Severity.Normal);
				firstF = false;
			}

			// The placeholder is printed only when there were neither leaves nor origins.
			if(noOutF)
			{
				if (noOutB)
				{
					MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}(Nothing to propagate)", indent1);
				}
			}

			return true;

		}

		// recursive function follows the variable references down
		private bool ToChildren(int indent, Variable self, Variable ultimateParent)
		{
			// Each child accumulates its immediate parent's already-updated access, so access
			// builds up down the tree, while Parent is set to the origin rather than to the
			// immediate parent. Unknown child names are printed but skipped, and recursion stops
			// at variables with no children.
			var indent0 = new string(' ', indent);
			
			var children = self.Children;
			foreach(var thisName in children.Keys)
			{
				MsgList.WriteLine(_flag, MsgElement.Severity.Normal, null, "{0}=> {1}", indent0, thisName);
				var thisVar = _data.ByName(thisName);
				if(thisVar != null)
				{
					thisVar.Access.Accumulate(self.Access);
					thisVar.Parent = ultimateParent;

					if(!ToChildren(indent + 2, thisVar, ultimateParent)) return false;
				}
			}

			return true;
		}

		// Recursive function follows the address references up
		private bool ToParent(Variable self)
		{
			// The parent is whichever variable this one's address names. Example: A addressed to B
			// and B addressed to C gives A into B, then B (now holding A's access) into C. The
			// walk ends only when an address names no variable.
			var parent = _data.ByName(self.Address.Value);
			if(parent == null)
			{
				// "??" marks an address that is non-empty and non-numeric but names no known
				// variable; empty or numeric addresses end the chain silently.
				if (self.Address.Value != null && self.Address.Value.Length > 0 && !self.Address.IsNumeric)
				{
					MsgList.Write(_flag, MsgElement.Severity.Normal, " => ??");
				}
				return true;
			}

			parent.Access.Accumulate(self.Access);
			MsgList.Write(_flag, MsgElement.Severity.Normal, null, " => {0}", parent.Name.Value);
			return ToParent(parent);
		}

		private string MappedFormatHelper(Variable varr, bool isPropogate)
		{
			// Gives FullType and name, plus " =>" and the dumped access when propagating.
			return string.Format("{0} {1}{2}", varr.DataType.FullType, varr.Name.Value, (isPropogate) ? string.Format(" =>{0}", varr.Access.Dump(false)) : "");
		}

		/// <summary>
		/// Public so it can also run with isPropogate false, which only lists mapped variables and
		/// their slot neighbours without changing any access.
		/// </summary>
		public bool MappedAddresses(MsgFlag flag, bool isPropogate, int indent)
		{
			var me = "";
			var indent0 = new string(' ', indent + 2);
			var indent1 = new string(' ', indent + 4);

			if (isPropogate)
			{
				// Main mapped section has already been furnished
				Separators.GenericSection(flag, Separators.Type.Section, indent, 2, "Propagating mapped address variable status down to sub-variables");
			}
			else
			{
				Separators.GenericSection(flag, Separators.Type.Group, 0, 2, "Mapped Address variables");
			}

			// Selects non-array, non-derived PLC-addressed variables that span several slots: a
			// bit address holding a non-bit type, or a register address holding a multi-register
			// type.
			var mappedSimples = _data.Variables.Values.Where(vv => vv.HasAddressPLC && !vv.DataType.IsArray && !vv.DataType.IsDerived && ((vv.Address.IsBitAddress && !vv.DataType.SizedData.IsBitType) || (!vv.Address.IsBitAddress && vv.DataType.SizedData.IsMultReg)))
									.OrderBy(vv => vv.Address.Value);
			var founds = false;
			foreach(var varr in mappedSimples)
			{
				// Slots are counted in bits for bit addresses and in registers otherwise.
				var sizeLimit = (varr.Address.IsBitAddress) ? varr.DataType.SizedData.BitSize : varr.DataType.SizedData.RegSize;
				var subvars = new List<SubVarList>();
				var subvarMatch = false;
				for(var i = 0; i < sizeLimit; ++i)
				{
					var baseAddress = varr.Address.GetOffset(i, 1);
					// ByAddr returns the variables placed at slot i's address, or null when there
					// are none.
					var subMap = _data.ByAddr(baseAddress);
					if(subMap != null)
					{
						// Array variables are excluded, and at slot 0 the variable itself is
						// removed so it is not listed as its own sub-variable.
						subMap.RemoveAll(f => f.DataType.IsArray);
						if (i == 0)
						{
							subMap.RemoveAll(f => f.Name.Value == varr.Name.Value);
						}
					}
					
					if(subMap != null && subMap.Count > 0) subvarMatch = true;
					// Every slot is recorded, even an empty one, so the listing shows each slot
					// address in turn.
					subvars.Add(new SubVarList {Address = baseAddress, Offset =  i, Variables = subMap});
				}

				if(subvarMatch)
				{
					if (founds) MsgList.WriteLine(flag, MsgElement.Severity.Normal);
					var phrase = string.Empty;
					if (isPropogate) phrase = string.Format(" {0} {1} {2}", (varr.Address.IsBitAddress ? varr.DataType.SizedData.BitSize : varr.DataType.SizedData.RegSize), (varr.Address.IsBitAddress ? "Bit" : "Reg"), varr.Access.Dump(false));
					MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}{1} {2} {3}{4}", indent0, varr.Address.Value, varr.DataType.FullType, varr.Name.Value, phrase);
					founds = true;

					// This snapshot is taken before any sub-variable is changed, and it is the
					// value every sub-variable accumulates.
					var varAccess = new Access(varr.Access);
					var messageList = new MsgList();
					foreach(var subvar in subvars)
					{
						var paddedList = new List<string>();
						messageList.Clear();
						if (subvar.Variables != null && subvar.Variables.Count > 0)
						{
							foreach(var submap in subvar.Variables)
							{
								if(isPropogate) submap.Access.Accumulate(varAccess);
								paddedList.Add(MappedFormatHelper(submap, isPropogate));
								// A sub-variable starting past offset 0 that reaches past the end of a
								// multi-register variable is reported as an overlap.
								if (subvar.Offset  > 0)
								{
									// Example: a two-register variable with a two-register
									// sub-variable at offset 1 gives 1 + 2 = 3 > 2, so an overlap
									// error is queued.
									if(isPropogate && varr.DataType.SizedData.RegSize > 1 && subvar.Offset + (varr.Address.IsBitAddress ? submap.DataType.SizedData.BitSize : submap.DataType.SizedData.RegSize) > sizeLimit)
									{
										messageList.Add(MsgElement.Severity.Error, me, "In Propagating mapped address variables, {0}, {1}, {2} overlaps {3}, {4}, {5}", submap.Name.Value, submap.DataType.BaseType, submap.Address.Display, varr.Name.Value, varr.DataType.BaseType, varr.Address.Display);
									}
								}

							}
						}
						MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}{1} {2}", indent1, subvar.Address, string.Join(", ", paddedList));
						// Errors are collected per slot and shown beneath that slot's line,
						// followed by a blank line when Display returns true.
						if(messageList.Display(0, flag)) MsgList.WriteLine(flag, MsgElement.Severity.Normal);
					}
				}
			}

			if (!founds)
			{
				MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}(No Mapped Address variables)", indent0);
			}

			return true;
		}
	}
}
