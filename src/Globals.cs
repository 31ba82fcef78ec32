namespace NorviMex
{
    /// <summary>Switches that MatrixTable's matching methods read; both matchings are on.</summary>
    internal static class Globals
    {
        internal static readonly bool ON_MATCH_TO_TABLE = true;
        internal static readonly bool ON_ATTRIB_MATCH_TO_TABLE = true;
    }

    /// <summary>Test mode of the table functions; off, so the functions do their work.</summary>
    internal static class FQ_TEST_MODE
    {
        internal static readonly bool VALID = false;
    }

    /// <summary>Names of DataStore's master table and network table.</summary>
    internal static class Tablenames
    {
        internal static readonly string TableNameStr = "master_table";
        internal static readonly string NetworkNameStr = "network_table";
    }
}
