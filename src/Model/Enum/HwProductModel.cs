using System;

namespace Cyleno.Backup.PublicStoragePlugin.Galvorio.Model.Enum
{
    /// <summary>
    /// HwProductModel
    /// </summary>
    public enum HwProductModel
    {
        /// <summary>
        /// 6800V3
        /// </summary>
        _6800V3 = 61,

        /// <summary>
        /// 6900V3
        /// </summary>
        _6900V3 = 62,

        /// <summary>
        /// 5600V3
        /// </summary>
        _5600V3 = 63,

        /// <summary>
        /// 5800V3
        /// </summary>
        _5800V3 = 64,

        /// <summary>
        /// 5500V3
        /// </summary>
        _5500V3 = 68,

        /// <summary>
        /// 2600V3
        /// </summary>
        _2600V3 = 69,

        /// <summary>
        /// 5300V3
        /// </summary>
        _5300V3 = 70,

        /// <summary>
        /// 2800V3
        /// </summary>
        _2800V3 = 71,

        /// <summary>
        /// 18500V3
        /// </summary>
        _18500V3 = 72,

        /// <summary>
        /// 18800V3
        /// </summary>
        _18800V3 = 73,

        /// <summary>
        /// 2200V3
        /// </summary>
        _2200V3 = 74,

        /// <summary>
        /// 2600FV3
        /// </summary>
        _2600FV3 = 84,

        /// <summary>
        /// 5500FV3
        /// </summary>
        _5500FV3 = 85,

        /// <summary>
        /// 5600FV3
        /// </summary>
        _5600FV3 = 86,

        /// <summary>
        /// 5800FV3
        /// </summary>
        _5800FV3 = 87,

        /// <summary>
        /// 6800FV3
        /// </summary>
        _6800FV3 = 88,

        /// <summary>
        /// 18500FV3
        /// </summary>
        _18500FV3 = 89,

        /// <summary>
        /// 18800FV3
        /// </summary>
        _18800FV3 = 90,

        /// <summary>
        /// 2800V5
        /// </summary>
        _2800V5 = 92,

        /// <summary>
        /// 5300V5
        /// </summary>
        _5300V5 = 93,

        /// <summary>
        /// 5300FV5
        /// </summary>
        _5300FV5 = 94,

        /// <summary>
        /// 5500V5
        /// </summary>
        _5500V5 = 95,

        /// <summary>
        /// 5500FV5
        /// </summary>
        _5500FV5 = 96,

        /// <summary>
        /// 5600V5
        /// </summary>
        _5600V5 = 97,

        /// <summary>
        /// 5600FV5
        /// </summary>
        _5600FV5 = 98,

        /// <summary>
        /// 5800V5
        /// </summary>
        _5800V5 = 99,

        /// <summary>
        /// 5800FV5
        /// </summary>
        _5800FV5 = 100,

        /// <summary>
        /// 6800V5
        /// </summary>
        _6800V5 = 101,

        /// <summary>
        /// 6800FV5
        /// </summary>
        _6800FV5 = 102,

        /// <summary>
        /// 18500V5
        /// </summary>
        _18500V5 = 103,

        /// <summary>
        /// 18500FV5
        /// </summary>
        _18500FV5 = 104,

        /// <summary>
        /// 18800V5
        /// </summary>
        _18800V5 = 105,

        /// <summary>
        /// 18800FV5
        /// </summary>
        _18800FV5 = 106,

        /// <summary>
        /// Values are the array's model codes, which is why they are not contiguous. Entries are
        /// matched by number, not by order.
        /// </summary>
        _5500V5Elite = 107,


        /// <summary>
        /// DORADO 5000
        /// </summary>
        _Dorado5000V3 = 805,

        /// <summary>
        /// DORADO 6000
        /// </summary>
        _Dorado6000V3 = 806,

        /// <summary>
        /// This value is listed after the 805–807 entries but is numerically 108. Keep it at 108
        /// and do not renumber it by position.
        /// </summary>
        _2100V3 = 108,

        /// <summary>
        /// DORADO 18000
        /// </summary>
        _Dorado18000V3 = 807
    }
}
