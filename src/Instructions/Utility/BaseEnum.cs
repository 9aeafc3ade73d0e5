/*
 * Converts between instruction element names and BaseInstrEnum in both directions. MakeEnum
 * matches the local name without regard to case and falls back to Unknown; MakeString gives each
 * member its element-style spelling and "<??>" for any value it does not list.
 */
using Lanvonor.Extensions;
using System;
using System.Xml.Linq;

namespace Lanvonor.Instructions.Utility
{
    static class BaseEnum
    {
        public static BaseInstrEnum MakeEnum(XElement instruction)
        {
            // XName.ToString puts a namespace in braces before the local name, so a namespaced
            // element such as "{ns}coil" matches no case and comes back as Unknown.
            string typeStr = instruction.Name.ToString();
            if (typeStr.IsNullOrBlank())
            {
                throw new System.ArgumentException("BaseInstrEnum MakeEnum(XElement instruction) instruction IsNullOrBlank");
            }

            switch (typeStr.ToLower())
            {
                case ("leftpowerrail"):
                    return BaseInstrEnum.LeftPowerRail;
                case ("coil"):
                    return BaseInstrEnum.Coil;
                case ("comment"):
                    return BaseInstrEnum.Comment;
                case ("contact"):
                    return BaseInstrEnum.Contact;
                case ("invariable"):
                    return BaseInstrEnum.InVariable;
                case ("label"):
                    return BaseInstrEnum.Label;
                case ("outvariable"):
                    return BaseInstrEnum.OutVariable;
                case ("block"):
                    return BaseInstrEnum.Block;
                default:
                    return BaseInstrEnum.Unknown;
            }
        }
        /// <summary>
        /// The returned spellings feed listing output: Comment.ToString prints this text
        /// upper-cased and uses its length to indent continuation lines.
        /// </summary>
        public static string MakeString(BaseInstrEnum enumValue)
        {
            switch (enumValue)
            {
                case (BaseInstrEnum.Block):
                    return "Block";
                case (BaseInstrEnum.Coil):
                    return "Coil";
                case (BaseInstrEnum.Comment):
                    return "Comment";
                case (BaseInstrEnum.Contact):
                    return "Contact";
                case (BaseInstrEnum.InVariable):
                    return "InVariable";
                case (BaseInstrEnum.Label):
                    return "Label";
                case (BaseInstrEnum.LeftPowerRail):
                    return "LeftPowerRail";
                case (BaseInstrEnum.OutVariable):
                    return "OutVariable";
                case (BaseInstrEnum.Unknown):
                    return "Unknown";
                default:
                    return "<??>";
            }
        }
    }
}
