using Lanvonor.Utility.Messages;
using System;

namespace Lanvonor.Utility
{
    /// <summary>
    /// Contains constants for field and separator lengths used throughout
    /// the application
    /// </summary>
    class Separators
    {
        /// <summary>
        /// Defines lengths of separators and groups.
        /// </summary>
        public const int GroupLength = 48;

        public const int SectionLength = 48;

        public const int SubSectionLength = 48;


        /// <summary>
        /// Section types, each drawn with its own separator character
        /// </summary>
        public enum Type
        {
            Group = 0,
            Section,
            SubSection,
            SubSubSection,
            Report,
            Request,
            Action
        }

        public const char Group = '#';

        public const char Section = '=';

        public const char SubSection = '~';

        public const char SubSubSection = '-';

        /// <summary>
        /// Assembles a string at the correct lenth beased onthe type
        /// passed
        /// </summary>
        /// <param name="indent">Indentation count</param>
        /// <param name="length">Value length</param>
        /// <param name="padding">Pad each side by this amount</param>
        /// <param name="type">Section type</param>
        /// <returns></returns>
        public static string MatchedLength(int indent, int length, int padding, Type type)
        {
            // An out-of-range type falls through the switch and leaves a space, so the divider
            // comes out as blank padding.
            char ch = ' ';
            switch (type)
            {
                case Type.Group:
                    ch = Group;
                    break;

                case Type.Section:
                    ch = Section;
                    break;

                case Type.SubSection:
                    ch = SubSection;
                    break;

                case Type.SubSubSection:
                    ch = SubSubSection;
                    break;

                default:
                    break;
            }
            // Divider width is the text length plus padding on both sides, e.g. tag "Tags" (4)
            // with padding 2 gives 8 characters after the indent.
            return string.Format("{0}{1}", new string(' ', indent), new string(ch, length + (2 * padding)));
        }

        public static string MatchMessage(int indent, int padding, string message)
        {
            // The message starts after indent plus padding, so it sits inside the divider, which
            // begins at the indent and extends padding characters past each end of the tag.
            return string.Format("{0}{1}", new string(' ', indent + padding), message);
        }

        /// <summary>
        /// Writes a framed heading: an optional blank line, then divider, tag, divider.
        /// </summary>
        public static void GenericSection(MsgFlag flag, Type type, int indent, int padding, string tag, bool newLine = true)
        {
            // Divider width comes from the tag length, so a null tag throws here before anything
            // is written.
            string divider = MatchedLength(indent, tag.Length, padding, type);
            if (newLine)
            {
                MsgList.WriteLine(flag, MsgElement.Severity.Normal);
            }
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, divider);
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, MatchMessage(indent, padding, tag));
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, divider);
            // Flushes right away so the heading shows before any output that follows it.
            MsgList.SFlush();
        }

        /// <summary>
        /// Same layout as the flag overload, but lines are queued on the given list and nothing is
        /// flushed.
        /// </summary>
        public static void GenericSection(MsgList messages, Type type, int indent, int padding, string tag, bool newLine)
        {
            string divider = MatchedLength(indent, tag.Length, padding, type);
            if (newLine)
            {
                messages.Add(MsgElement.Severity.Normal, null); // Write blank text
            }
            messages.Add(MsgElement.Severity.Normal, divider);
            messages.Add(MsgElement.Severity.Normal, MatchMessage(indent, padding, tag));
            messages.Add(MsgElement.Severity.Normal, divider);
        }
    }
}
