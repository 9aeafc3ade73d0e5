/*
 * Describes what a license allows: a functionality tier, a message level that decides when
 * Announce prints the license message, a nag banner and rate, and whether a POU limit applies. The
 * parameterless constructor yields a bare None license, while the full constructor derives the
 * banner, the nag switch and the POU limit from its arguments. MinFunc and MaxFunc reduce several
 * values to the weakest tier or the strongest message level.
 */
using System;
using System.Linq;
using System.Text;

namespace Lanvonor.Program.Licensing
{
    class Licensed
    {
        #region globally accessible parameters

        public const int TrialPOULimit = 10;
        public const int NonePouLimit  = 0;
        public const int AllPouLimit   = int.MaxValue;

        public const int NagLimitValue = 30;

        #endregion


        #region auto properties

        public Functionality Functionalty { get; private set; }
        public MessageLevel  MessageLvl  { get; private set; }
        public string Message { get; private set; }

        public string NagMessage { get; private set; }
        public int NagRate { get; private set; }
        public bool NagEnabled { get; set; }


        public bool IsPOULimted { get; private set; }
        public int POULimit { get; private set; }

        #endregion


        public enum Functionality
        {
            None     = 0,
            Trial    = 1,
            Standard = 2,
            All      = 100,
        }


        public enum MessageLevel
        {
            None     = 0,
            Single   = 1,
            Multiple = 2,
        }



        /// <summary>
        /// Overloaded constructor for creating an invalid license.
        /// </summary>
        public Licensed()
        {
            // Only the tier, message level and empty message are set; NagEnabled and IsPOULimted
            // stay false, POULimit stays 0 and NagMessage stays null.
            Functionalty = Functionality.None;
            MessageLvl = MessageLevel.Multiple;
            Message = string.Empty;
        }

        /// <summary>
        /// Overloaded constructor for creating a valid license.
        /// </summary>
        public Licensed(Functionality functionality, MessageLevel messsageLvl, string message)
        {
            Functionalty = functionality;
            MessageLvl   = messsageLvl;
            Message      = message;

            // The banner is two line breaks, then ** ERR message **, then three line breaks.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine();
            sb.AppendLine();
            sb.AppendFormat ("** ERR  {0} **", Message);
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine();

            NagMessage = sb.ToString();

            NagRate = NagLimitValue;

            // Nagging starts enabled only for the Multiple message level; NagEnabled remains
            // publicly settable.
            NagEnabled   = (MessageLvl == MessageLevel.Multiple);
            // Every tier except Standard and All is limited: None and Trial get 10, and any other
            // value gets int.MaxValue from the default branch. Unlimited tiers keep POULimit at 0.
            IsPOULimted = 
                functionality != Functionality.Standard &&
                functionality != Functionality.All;

            if (IsPOULimted)
            {
                switch (functionality)
                {
                    case Functionality.None : POULimit = TrialPOULimit; break;
                    case Functionality.Trial: POULimit = TrialPOULimit; break;
                    default                 : POULimit = AllPouLimit; break;
                } 
            }
        }

        /// <summary>
        /// Prints a notice and ends the line
        /// </summary>
        public void Announce(MessageLevel messsageLvl, bool endLine = true, int indent = 0, bool force = false)
        {
            // Prints only when the request and the license level both allow it. A Single request
            // prints under Single or Multiple, a Multiple request prints only under Multiple, and
            // a None license prints only when forced.
            if ((messsageLvl == MessageLevel.Single && MessageLvl == MessageLevel.Single) ||
                (messsageLvl == MessageLevel.Single && MessageLvl == MessageLevel.Multiple) ||
                (messsageLvl == MessageLevel.Multiple && MessageLvl == MessageLevel.Multiple) ||
                force)
            {
                Console.Write("{0}{1}", new string(' ', indent), Message);
                if (endLine)
                    Console.WriteLine();
            }
        }

        /// <summary>
        /// Returns the weakest tier, capped at Standard: starting from Standard, Trial or None
        /// lowers it and All never raises it. (All, Trial, Standard) gives Trial, (All) gives
        /// Standard, and no arguments give None. Each argument must be a boxed Functionality
        /// because the loop unboxes it.
        /// </summary>
        public static Functionality MinFunc(params object[] funcParams)
        {   
            if (funcParams == null || funcParams.Count() == 0)
            {
                return (Functionality.None);
            }

            Functionality minFunc = Functionality.Standard;
            foreach (Functionality functionality in funcParams)
            {
                if (minFunc == Functionality.Standard)
                {
                    if (functionality == Functionality.Trial || functionality == Functionality.None)
                    {
                        minFunc = functionality;
                    }
                }
                else if (minFunc == Functionality.Trial)
                {
                    if (functionality == Functionality.None)
                    {
                        minFunc = functionality;
                    }
                }
            }
            return (minFunc);
        }

        /// <summary>
        /// Returns the strongest message level: starting from None, it rises to Single or Multiple,
        /// so (None, Single) gives Single and (None) gives None, while no arguments give Multiple.
        /// Arguments must be boxed MessageLevel values.
        /// </summary>
        public static MessageLevel MaxFunc(params object[] funcParams)
        {
            if (funcParams == null || funcParams.Count() == 0)
            {
                return (MessageLevel.Multiple);
            }

            MessageLevel maxFunc = MessageLevel.None;
            foreach (MessageLevel msgLvl in funcParams) // little risk here
            {
                if (maxFunc == MessageLevel.None)
                {
                    if (msgLvl == MessageLevel.Single || msgLvl == MessageLevel.Multiple)
                    {
                        maxFunc = msgLvl;
                    }
                }
                else if (maxFunc == MessageLevel.Single)
                {
                    if (msgLvl == MessageLevel.Multiple)
                    {
                        maxFunc = msgLvl;
                    }
                }
            }
            return (maxFunc);
        }
    }
}
