/* STAND-IN for the outside licensing library, which cannot be had here. It stands for a licence
 * server and always refuses: it authorizes nothing, accepts no key and reports no licence days. It
 * takes no key material. The site code is computed from this machine's name. */
unsafe public static partial class Module1
{
    /* Status values of this stand-in */
    private const int NOT_AUTHORIZED = 1;
    private const int KEY_REFUSED = 2;

    public static int CrypkeyVersion()
    {
        return 76;
    }

    public static int InitCrypkey()
    {
        return 0;
    }

    public static void EndCrypkey()
    {
    }

    public static int GetAuthorization2(int Option)
    {
        return NOT_AUTHORIZED;
    }

    public static int Get1RestInfo(int Item)
    {
        return 0;
    }

    /* Writes the site code, four groups of four hex digits from a hash of the machine name. */
    public static int GetSiteCode(sbyte *SiteCode)
    {
        ulong Hash = 14695981039346656037UL;
        foreach (char Character in System.Environment.MachineName)
            Hash = (Hash ^ Character) * 1099511628211UL;
        string Code = Hash.ToString("X16").Insert(12, "-").Insert(8, "-").Insert(4, "-");
        CopyString(Code, SiteCode);
        return 0;
    }

    public static int SaveSiteKey(sbyte *SiteKey)
    {
        return KEY_REFUSED;
    }

    /* Writes an explanation of Status into ErrString: at most 100 characters and a terminator. */
    public static void ExplainErr2(int Function, int Status, sbyte *ErrString)
    {
        string Text;
        switch (Status)
        {
            case 0: Text = "no error"; break;
            case NOT_AUTHORIZED: Text = "this copy is not authorized"; break;
            case KEY_REFUSED: Text = "the authorization key was refused, as this stand-in accepts no key"; break;
            default: Text = "licensing error " + Status; break;
        }
        CopyString(Text.Length > 100 ? Text.Substring(0, 100) : Text, ErrString);
    }

    private static void CopyString(string Text, sbyte *Buffer)
    {
        int i;
        for (i = 0; i < Text.Length; i++) Buffer[i] = (sbyte)Text[i];
        Buffer[i] = 0;
    }
}
