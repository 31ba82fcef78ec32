// Stand-in for the runtime of the protection tool that hides the product's own strings and
// resources. It decodes nothing and holds no text of its own: every lookup returns a short marker
// that names the id it was asked for.

namespace ef1Bjw6JxXAGX04dxe
{
    internal static class eYgJk0MPml23SOq7Fh
    {
        internal static string eyj01t0av(int id) { return "#" + id; }
    }
}

namespace eBEFSiQ1oNwhUa8Ijh
{
    internal static class eEUDWpgeHRwFyCfRQD
    {
        /// <summary>Start-up hook of the protection runtime: nothing to do here.</summary>
        internal static void B9ypAwuz2jOob() { }
    }
}

namespace Protection
{
    internal static class ProtectedStrings
    {
        internal static string Get(int id) { return "#" + id; }

        /// <summary>Integrity predicate: nothing is tampered with here.</summary>
        internal static bool Check(int id) { return true; }
    }
}

namespace NorviMex
{
    internal static class HelpCalcs_Resources
    {
        internal static string Get(string id) { return "#" + id; }
    }
}
