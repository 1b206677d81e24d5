namespace Evnenor.Ehsip
{
    /// <summary>
    /// The cultures the server has texts for: member names are culture names with '_' for '-',
    /// values are the server's locale ids.
    /// </summary>
    public enum CultureKind : short
    {
        ca_ES = 1027,
        de_CH = 2055,
        de_DE = 1031,
        en_US = 1033,
        es_MX = 2058,
        fr_FR = 1036,
        hu_HU = 1038,
        id_ID = 1057,
        it_IT = 1040,
        ja_JP = 1041,
        ms = 1086,
        pl_PL = 1045,
        pt_BR = 1046,
        ru_RU = 1049,
        uk_UA = 1058,
        vi_VN = 1066,
        zh_Hans = 2052,
        zh_CHT = 1028
    }
}
