using Lanvonor.Utility.Messages;
using Lanvonor.Variables;

namespace Lanvonor.Instructions
{
    internal partial class Block : InsTyped, IConnectionInDict, IConnectOutDict, IBlock
    {
        #region Enums
        /// <summary>
        /// The available names of the data types used for SZ7 operations on T-blocks.
        /// </summary>
        public enum DataType
        {
            /// <summary>
            /// Members carry implicit values from their position, so inserting or reordering one
            /// renumbers every member after it.
            /// </summary>
            ANY,
            ARRAY,
            CONSTANT,
            SVCREQ,
            BCD4,
            BCD8,
            BOOL,
            BYTE,
            DINT,
            DWORD,
            ENUM,
            INT,
            LREAL,
            REAL,
            UINT,
            WORD,
            SZBOOL,
            SZBYTE,
            SZDINT,
            SZDWORD,
            SZENUM,
            SZINT,
            SZLREAL,
            SZREAL,
            SZUINT,
            SZWORD,
            SZNBOOL,
            SZNDWORD,
            SZNWORD,
            SZ7DINT,
            SZ7DWORD,
            SZ7INT,
            SZ7REAL,
            SZ7UINT,
            SZ7WORD,
            /// <summary>
            /// Fallback for a data type name that matches none of the members above.
            /// </summary>
            UNKNOWN
        };

        /// <summary>
        /// The various types (groups) of block instructions (function blocks)
        /// </summary>
        public enum Group
        {
            /// <summary>
            /// Like DataType, members take implicit values from their position, so a new group
            /// placed before Unknown renumbers nothing else only if it is added just ahead of it.
            /// </summary>
            AdvancedMath,
            BitOperation,
            Control,
            Conversion,
            Counter,
            DataMove,
            DataTable,
            BasicMath,
            ProgramFlow,
            Relational,
            Timer,
            Custom,
            /// <summary>
            /// Fallback group for an instruction whose kind is not recognised.
            /// </summary>
            Unknown
        };

        /// <summary>
        /// The available block instruction (Function block) types
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// The trailing comment on each member names the group it belongs to. Values are
            /// implicit and follow declaration order, so inserting a member renumbers all later
            /// ones.
            /// </summary>
            COS_LREAL,        //AdvancedMath
            COS_REAL,         //AdvancedMath
            EXP_LREAL,        //AdvancedMath
            EXPT_LREAL,       //AdvancedMath
            EXP_REAL,         //AdvancedMath
            EXPT_REAL,        //AdvancedMath
            ACOS_LREAL,       //AdvancedMath //2.4
            ACOS_REAL,        //AdvancedMath //2.4
            ASIN_LREAL,       //AdvancedMath //2.4
            ASIN_REAL,        //AdvancedMath //2.4
            ATAN_LREAL,       //AdvancedMath //2.4
            ATAN_REAL,        //AdvancedMath //2.4
            LN_LREAL,         //AdvancedMath //2.4
            LOG_LREAL,        //AdvancedMath //2.4
            LN_REAL,          //AdvancedMath //2.4
            LOG_REAL,         //AdvancedMath //2.4
            SIN_LREAL,        //AdvancedMath
            SIN_REAL,         //AdvancedMath
            SQRT_DINT,        //AdvancedMath //2.3
            SQRT_INT,         //AdvancedMath
            SQRT_LREAL,       //AdvancedMath
            SQRT_REAL,        //AdvancedMath
            TAN_LREAL,        //AdvancedMath
            TAN_REAL,         //AdvancedMath
            BIT_POS_DWORD,    //BitOperation
            BIT_POS_WORD,     //BitOperation
            BIT_SEQ,          //BitOperation
            BIT_CLR_DWORD,    //BitOperation //2.4
            BIT_SET_DWORD,    //BitOperation //2.4
            BIT_CLR_WORD,     //BitOperation //2.4
            BIT_SET_WORD,     //BitOperation //2.4
            BIT_TEST_DWORD,   //BitOperation //2.4
            BIT_TEST_WORD,    //BitOperation //2.4
            AND_DWORD,        //BitOperation
            AND_WORD,         //BitOperation
            NOT_DWORD,        //BitOperation
            NOT_WORD,         //BitOperation
            OR_DWORD,         //BitOperation
            OR_WORD,          //BitOperation
            XOR_DWORD,        //BitOperation
            XOR_WORD,         //BitOperation
            MASK_COMP_DWORD,  //BitOperation
            MASK_COMP_WORD,   //BitOperation
            ROL_DWORD,        //BitOperation
            ROR_DWORD,        //BitOperation
            ROL_WORD,         //BitOperation
            ROR_WORD,         //BitOperation
            SHIFTL_DWORD,     //BitOperation
            SHIFTR_DWORD,     //BitOperation
            SHIFTL_WORD,      //BitOperation
            SHIFTR_WORD,      //BitOperation
            END_FOR,          //Control
            EXIT_FOR,         //Control
            FOR_LOOP,         //Control
            MASK_IO_INTR,     //Control //2.4
            PID_IND,          //Control
            PID_ISA,          //Control
            SVC_REQ,          //Control
            SCAN_SET_IO,      //Control //2.4
            SUS_IO,           //Control
            SUSP_IO_INTR,     //Control
            SWITCH_POS,       //Control
            DO_IO,            //Control
            DRUM,             //Control
            F_TRIG,           //Control
            R_TRIG,           //Control
            BCD4_TO_INT,      //Conversion
            BCD4_TO_REAL,     //Conversion
            BCD4_TO_UINT,     //Conversion
            BCD8_TO_DINT,     //Conversion
            BCD8_TO_REAL,     //Conversion
            DEG_TO_RAD_LREAL, //Conversion
            RAD_TO_DEG_LREAL, //Conversion
            DEG_TO_RAD_REAL,  //Conversion
            RAD_TO_DEG_REAL,  //Conversion
            DINT_TO_BCD8,     //Conversion
            DINT_TO_INT,      //Conversion
            DINT_TO_LREAL,    //Conversion
            DINT_TO_REAL,     //Conversion
            DINT_TO_UINT,     //Conversion
            INT_TO_BCD4,      //Conversion
            INT_TO_DINT,      //Conversion
            INT_TO_REAL,      //Conversion
            INT_TO_UINT,      //Conversion
            LREAL_TO_DINT,    //Conversion
            LREAL_TO_REAL,    //Conversion
            REAL_TO_DINT,     //Conversion
            REAL_TO_INT,      //Conversion
            REAL_TO_LREAL,    //Conversion
            REAL_TO_UINT,     //Conversion
            TRUNC_DINT,       //Conversion
            TRUNC_INT,        //Conversion
            UINT_TO_BCD4,     //Conversion
            UINT_TO_DINT,     //Conversion
            UINT_TO_INT,      //Conversion
            UINT_TO_REAL,     //Conversion
            DNCTR,            //Counter
            UPCTR,            //Counter
            ARRAY_SIZE,       //DataMove
            ARRAY_SIZE_DIM1,  //DataMove
            ARRAY_SIZE_DIM2,  //DataMove
            BLK_CLR_WORD,     //DataMove
            BLKMOV_DINT,      //DataMove
            BLKMOV_DWORD,     //DataMove
            BLKMOV_INT,       //DataMove
            BLKMOV_REAL,      //DataMove
            BLKMOV_UINT,      //DataMove
            BLKMOV_WORD,      //DataMove
            BUS_RD_BYTE,      //DataMove
            BUS_RD_DWORD,     //DataMove
            BUS_RD_WORD,      //DataMove
            BUS_RMW_BYTE,     //DataMove
            BUS_RMW_DWORD,    //DataMove
            BUS_RMW_WORD,     //DataMove
            BUS_TS_BYTE,      //DataMove //2.4
            BUS_TS_WORD,      //DataMove //2.4
            BUS_WRT_BYTE,     //DataMove
            BUS_WRT_DWORD,    //DataMove
            BUS_WRT_WORD,     //DataMove
            COMM_REQ,         //DataMove
            DATA_INIT_DINT,   //DataMove
            DATA_INIT_DWORD,  //DataMove
            DATA_INIT_INT,    //DataMove
            DATA_INIT_LREAL,  //DataMove
            DATA_INIT_REAL,   //DataMove
            DATA_INIT_UINT,   //DataMove
            DATA_INIT_WORD,   //DataMove
            DATA_INIT_ASCII,  //DataMove
            DATA_INIT_COMM,   //DataMove
            DATA_INIT_DLAN,   //DataMove
            MOVE_BOOL,        //DataMove
            MOVE_DATA,        //DataMove
            MOVE_DINT,        //DataMove
            MOVE_DWORD,       //DataMove
            MOVE_INT,         //DataMove
            MOVE_LREAL,       //DataMove
            MOVE_REAL,        //DataMove
            MOVE_UINT,        //DataMove
            MOVE_WORD,        //DataMove
            MOVE_DATA_EX,     //DataMove //2.4 added
            MOVE_FROM_FLAT,   //DataMove //2.5 added
            MOVE_TO_FLAT,     //DataMove //2.5 added
            SHFR_BIT,         //DataMove //2.5 changedd from UNKNOWN
            SHFR_DWORD,       //DataMove
            SHFR_WORD,        //DataMove
            SIZE_OF,          //DataMove
            SWAP_DWORD,       //DataMove
            SWAP_WORD,        //DataMove
            ARRAY_MOVE_BOOL,  //DataTable
            ARRAY_MOVE_BYTE,  //DataTable //2.4 added
            ARRAY_MOVE_DINT,  //DataTable
            ARRAY_MOVE_DWORD, //DataTable
            ARRAY_MOVE_INT,   //DataTable
            ARRAY_MOVE_UINT,  //DataTable
            ARRAY_MOVE_WORD,  //DataTable
            ARRAY_RANGE_DINT, //DataTable
            ARRAY_RANGE_DWORD, //DataTable
            ARRAY_RANGE_INT,  //DataTable
            ARRAY_RANGE_UINT, //DataTable
            ARRAY_RANGE_WORD, //DataTable
            FIFO_RD_DINT,     //DataTable
            FIFO_RD_DWORD,    //DataTable
            FIFO_RD_INT,      //DataTable
            FIFO_RD_UINT,     //DataTable
            FIFO_RD_WORD,     //DataTable
            FIFO_WRT_DINT,    //DataTable
            FIFO_WRT_DWORD,   //DataTable
            FIFO_WRT_INT,     //DataTable
            FIFO_WRT_UINT,    //DataTable
            FIFO_WRT_WORD,    //DataTable
            LIFO_RD_DINT,     //DataTable
            LIFO_RD_DWORD,    //DataTable
            LIFO_RD_INT,      //DataTable
            LIFO_RD_UINT,     //DataTable
            LIFO_RD_WORD,     //DataTable
            LIFO_WRT_DINT,    //DataTable
            LIFO_WRT_DWORD,   //DataTable
            LIFO_WRT_INT,     //DataTable
            LIFO_WRT_UINT,    //DataTable
            LIFO_WRT_WORD,    //DataTable
            /// <summary>
            /// The BYTE variants stand where the BOOL variants were, so any text or mapping still
            /// using the BOOL names will not find a member here.
            /// </summary>
            SEARCH_EQ_BYTE,   //DataTable //2.5 changed from SEARCH_EQ_BOOL
            SEARCH_EQ_DINT,   //DataTable
            SEARCH_EQ_DWORD,  //DataTable
            SEARCH_EQ_INT,    //DataTable
            SEARCH_EQ_UINT,   //DataTable
            SEARCH_EQ_WORD,   //DataTable
            SEARCH_GE_BYTE,   //DataTable //2.5 changed from SEARCH_GE_BOOL
            SEARCH_GE_DINT,   //DataTable
            SEARCH_GE_DWORD,  //DataTable
            SEARCH_GE_INT,    //DataTable
            SEARCH_GE_UINT,   //DataTable
            SEARCH_GE_WORD,   //DataTable
            SEARCH_GT_BYTE,   //DataTable //2.5 changed from SEARCH_GT_BOOL
            SEARCH_GT_DINT,   //DataTable
            SEARCH_GT_DWORD,  //DataTable
            SEARCH_GT_INT,    //DataTable
            SEARCH_GT_UINT,   //DataTable
            SEARCH_GT_WORD,   //DataTable
            SEARCH_LE_BYTE,   //DataTable //2.5 changed from SEARCH_LE_BOOL
            SEARCH_LE_DINT,   //DataTable
            SEARCH_LE_DWORD,  //DataTable
            SEARCH_LE_INT,    //DataTable
            SEARCH_LE_UINT,   //DataTable
            SEARCH_LE_WORD,   //DataTable
            SEARCH_LT_BYTE,   //DataTable //2.5 changed from SEARCH_LT_BOOL
            SEARCH_LT_DINT,   //DataTable
            SEARCH_LT_DWORD,  //DataTable
            SEARCH_LT_INT,    //DataTable
            SEARCH_LT_UINT,   //DataTable
            SEARCH_LT_WORD,   //DataTable
            SEARCH_NE_BYTE,   //DataTable //2.5
            SEARCH_NE_DINT,   //DataTable
            SEARCH_NE_DWORD,  //DataTable
            SEARCH_NE_INT,    //DataTable
            SEARCH_NE_UINT,   //DataTable
            SEARCH_NE_WORD,   //DataTable
            SORT_INT,         //DataTable
            SORT_UINT,        //DataTable
            SORT_WORD,        //DataTable
            TBL_RD_DINT,      //DataTable
            TBL_RD_DWORD,     //DataTable
            TBL_RD_INT,       //DataTable
            TBL_RD_UINT,      //DataTable
            TBL_RD_WORD,      //DataTable
            TBL_WRT_DINT,     //DataTable
            TBL_WRT_DWORD,    //DataTable
            TBL_WRT_INT,      //DataTable
            TBL_WRT_UINT,     //DataTable
            TBL_WRT_WORD,     //DataTable

            //Math instructions (T-blocks)
            ABS_DINT,        //Math //2.3 added
            ABS_INT,         //Math
            ABS_LREAL,       //Math
            ABS_REAL,        //Math
            ADD_DINT,        //Math //2.3 added
            ADD_INT,         //Math
            ADD_LREAL,       //Math
            ADD_REAL,        //Math
            ADD_UINT,        //Math  //2.3 added
            DIV_DINT,        //Math  //2.3 added
            DIV_INT,         //Math
            DIV_LREAL,       //Math
            DIV_MIXED,       //Math
            DIV_REAL,        //Math
            DIV_UINT,        //Math //2.3 added
            MOD_DINT,        //Math  //2.3 added
            MOD_INT,         //Math
            MOD_UINT,        //Math  //2.3 added
            MUL_DINT,        //Math  //2.3 added
            MUL_INT,         //Math
            MUL_LREAL,       //Math
            MUL_MIXED,       //Math
            MUL_REAL,        //Math
            MUL_UINT,        //Math  //2.3 added
            SCALE_DINT,      //Math  //2.3 added
            SCALE_INT,       //Math
            SCALE_UINT,      //Math  //2.3 added
            SUB_DINT,        //Math  //2.3 added
            SUB_INT,         //Math
            SUB_LREAL,       //Math
            SUB_REAL,        //Math
            SUB_UINT,        //Math  //2.3 added

            //Bit of ProgramFlow
            ARG_PRES,         //ProgramFlow  //2.4 added
            CALL,             //ProgramFlow  //2.4 added
            ENDMCRN,          //ProgramFlow  //2.4 added
            JUMPN,            //ProgramFlow
            MCRN,             //ProgramFlow  //2.4 added
            CMP_DINT,         //ProgramFlow
            CMP_INT,          //ProgramFlow
            CMP_LREAL,        //ProgramFlow
            CMP_REAL,         //ProgramFlow
            CMP_UINT,         //ProgramFlow  //2.4 added
            EQ_DATA,          //ProgramFlow
            EQ_DINT,          //ProgramFlow  //2.3 added
            EQ_INT,           //ProgramFlow
            EQ_LREAL,         //ProgramFlow
            EQ_REAL,          //ProgramFlow
            EQ_UINT,          //ProgramFlow //2.3 added
            GE_DINT,          //ProgramFlow  //2.3 added
            GE_INT,           //ProgramFlow
            GE_LREAL,         //ProgramFlow
            GE_REAL,          //ProgramFlow
            GE_UINT,          //ProgramFlow  //2.3 added
            GT_DINT,          //ProgramFlow
            GT_INT,           //ProgramFlow
            GT_LREAL,         //ProgramFlow
            GT_REAL,          //ProgramFlow
            GT_UINT,          //ProgramFlow  //2.3 added
            LE_INT,           //ProgramFlow  //2.3 added
            LE_DINT,          //ProgramFlow  //2.3 added
            LE_LREAL,         //ProgramFlow
            LE_REAL,          //ProgramFlow
            LE_UINT,          //ProgramFlow  //2.3 added
            LT_DINT,          //ProgramFlow
            LT_INT,           //ProgramFlow
            LT_LREAL,         //ProgramFlow
            LT_REAL,          //ProgramFlow
            LT_UINT,          //ProgramFlow  //2.3 added
            NE_DINT,          //ProgramFlow
            NE_INT,           //ProgramFlow
            NE_LREAL,         //ProgramFlow
            NE_REAL,          //ProgramFlow
            NE_UINT,          //ProgramFlow  //2.3 added
            RANGE_DINT,       //ProgramFlow
            RANGE_DWORD,      //ProgramFlow
            RANGE_INT,        //ProgramFlow
            RANGE_UINT,       //ProgramFlow
            RANGE_WORD,       //ProgramFlow

            //Relational operators
            OFDT_HUNDS,       //Relational //2.5 added
            OFDT_SEC,         //Relational
            OFDT_TENTHS,      //Relational
            OFDT_THOUS,       //Relational //2.4 added
            ONDTR_HUNDS,      //Relational
            ONDTR_SEC,        //Relational
            ONDTR_TENTHS,     //Relational //2.4 added
            ONDTR_THOUS,      //Relational
            TMR_HUNDS,        //Relational
            TMR_SEC,          //Relational
            TMR_TENTHS,       //Relational
            TMR_THOUS,        //Relational
            TOF,              //Relational
            TON,              //Relational
            TP,               //Relational

            /// <summary>
            /// Covers user-defined functions, function blocks and programs rather than one fixed
            /// instruction.
            /// </summary>
            CUSTOMFB,         //Custom functions or function blocks or programs

            /// <summary>
            /// Must stay last, so every known instruction type keeps its value when this fallback
            /// exists.
            /// </summary>
            UNKNOWN
        };
        #endregion
    }
}
