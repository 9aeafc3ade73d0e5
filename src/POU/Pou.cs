/*
 * Holds one unit of program code read from a file. The constructor keeps the raw type strings and
 * converts the block and body strings into enums; the static name functions turn those enums back
 * into readable text. Each instance owns its own parameter, instruction and link caches plus a
 * case-insensitive map of derived variables. These are created with the object, so they are never
 * null. IsCalled starts false and is left for other code to set.
 */
using System;
using System.Collections.Generic;
using Lanvonor.POU.Sections;

namespace Lanvonor.POU
{
    internal class Pou
    {
        public enum PouType
        {
            Block
            , FunctionBlock
            , ParameterizedBlock
            , Unknown
        }

        public enum BodyType
        {
            LadderLogic
            , StructuredText
            , FunctionBlockDiagram
            , Unknown
        }

        public string RawPouType { get; set; }
        public string RawBlockType { get; set; }
        public string RawBodyType { get; set; }
        public PouType Type { get; set; }
        public string Name { get; set; }
        public string File { get; set; }
        public BodyType Body { get; set; }
        public bool IsCalled { get; set; }

        public ParameterCache ParameterCache { get { return _parameterCache; } }
        public InstructionCache InstructionCache { get { return _instructionCache; } }
        public LinkCache LinkCache { get { return _linkCache; } }
        public SortedDictionary<string, string> DerivedVars { get { return _derivedVars; } }

        private ParameterCache _parameterCache = new ParameterCache();
        private InstructionCache _instructionCache = new InstructionCache();
        private LinkCache _linkCache = new LinkCache();
        private SortedDictionary<string, string> _derivedVars = new SortedDictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);


        public Pou(string pouType, string blockType, string bodyType, string name, string file)
        {
            RawPouType = pouType;
            RawBlockType = blockType;
            RawBodyType = bodyType;
            // A null raw string becomes empty before classifying, so it maps to Unknown rather
            // than throwing.
            Type = ClassifyBlockType(RawBlockType ?? string.Empty);
            Body = ClassifyBodyType(RawBodyType ?? string.Empty);
            Name = name;
            File = file;
            IsCalled = false;
        }

        /// <summary>
        /// Matching ignores case, so "FB" and "fb" both give FunctionBlock. Any other string,
        /// including an empty one, gives Unknown.
        /// </summary>
        public static PouType ClassifyBlockType(string blockType)
        {
            switch (blockType.ToLower())
            {
                case "blk": return PouType.Block;
                case "fb": return PouType.FunctionBlock;
                case "psb": return PouType.ParameterizedBlock;
            }
            return PouType.Unknown;
        }

        /// <summary>
        /// Display text for a PouType; Unknown falls through to "(Unknown)".
        /// </summary>
        public static string BlockTypeName(PouType type)
        {
            switch (type)
            {
                case PouType.Block: return "Block";
                case PouType.FunctionBlock: return "Function Block";
                case PouType.ParameterizedBlock: return "Parameterized Block";
                default: return "(Unknown)";
            }
        }

        /// <summary>
        /// Same scheme as ClassifyBlockType: "LD", "ST" and "FBD" in any case, anything else
        /// Unknown.
        /// </summary>
        public static BodyType ClassifyBodyType(string bodyType)
        {
            switch (bodyType.ToLower())
            {
                case "ld": return BodyType.LadderLogic;
                case "st": return BodyType.StructuredText;
                case "fbd": return BodyType.FunctionBlockDiagram;
            }

            return BodyType.Unknown;
        }

        public static string BodyTypeName(BodyType body)
        {
            switch (body)
            {
                case BodyType.FunctionBlockDiagram: return "Function Block Diagram";
                case BodyType.LadderLogic: return "Ladder Logic";
                case BodyType.StructuredText: return "Structured Text";
                default: return "(Unknown)";
            }
        }
    }
}
