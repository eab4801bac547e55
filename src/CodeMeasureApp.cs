using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

using System.IO;

unsafe public partial class CodeMeasureApp : IDisposable
{
    /* Routine to clean-up */
    private unsafe void CleanUp()
    {
        Module1.free(CrypKey_ErrString);
    }

    /* Constructor */
    unsafe public CodeMeasureApp()
    {
        // The buffer holds up to 100 characters plus a terminator. CleanUp frees it, so it must
        // stay allocated until Dispose.
        CrypKey_ErrString = (sbyte*) Module1.malloc(101);
    }

    /* Limits */
    public const int MAXVERSIONS = 100;      /* versions compared at once */
    public const int MAXFILETYPES = 20;      /* file types */
    public const int MAXFILES = 10000;       /* files of one version */
    public const int MAXPATH = 260;          /* characters of a file path */
    public const int MAXRECLEN = 1024;       /* bytes of a line buffer */
    public const int MAXLINES = 100000;      /* lines of code of one file */
    public const int MAXPAIRINGS = 1000000;  /* pairings that MatrixCalc may try */

    /* Column names of CLOC_array, in order */
    public static readonly string[] CLOC_columns = { "Base files", "Files", "New files", "Base LOC", "LOC", "CLOC",
        "New file LOC", "Deleted files", "Continuing files", "Modified continuing files", "Continuing LOC",
        "Unmod continuing LOC", "Modified continuing LOC", "Unmod continuing files" };

    /* Public variable */
    public sbyte **VersionDirList;
    public bool *SubdirList;
    public int NumVersions;
    public bool CompareInit;
    public sbyte *SSFilename, TemporaryDir;

    public bool Abort;

    public int StatusValue;

    public bool ComparisonRunning;

    public sbyte **FileTypeArray;
    public int NumFileTypes;

    public int MaxPercentChanged, MaxLinesChanged;

    public int[,] CLOC_array;

    public float[,] SimMatrix;
    public int[,] MatchLineMatrix;
    public int *ContLineArray;

    public int NumCompletedVersions;

    public Int64 StartTime;
    public float LastProgress;

    public HWND__ *StatusWindowHandle;
    public HWND__ *StatusTextHandle;
    public HWND__ *PctTextHandle;
    public HWND__ *JobCompTextHandle;

    /* Public CrypKey variables */
    public sbyte *CrypKey_ErrString;

    /* CrypKey protection variables */
    public bool CrypKeyInitialized;

    /* Debugging */
    public sbyte *DebugFilename;
    public _iobuf *DebugFile;

    // Dispose method from the IDisposable interface.
    /*
     * If disposing equals true, the method has been called directly
     * or indirectly by a user's code. Managed and unmanaged resources
     * can be disposed.
     */
    protected virtual void Dispose(bool disposing) {
        // Only the disposing path frees memory. A call with false releases nothing, so the error
        // buffer is freed only through Dispose().
        if (disposing)
		{
            /* Call the destructor. This frees both managed and unmanaged resources */
            CleanUp();
		}
    }

    // The Dispose() method calls the virtual Dispose(Boolean) method using
    // the disposing parameter equal to true. The method also suppresses the finalization to optimize
    // the application's performance.
    public void Dispose()
    {
        Dispose(true);
        // Since we have called the Dispose() method, the GC does not need to call the
        // destructor using the Finalize method
        GC.SuppressFinalize(this);
    }
    #region Code_Measure_methods
    /* Routine to check the search directory, reset the counts and compute the files of a version */
    public unsafe int ComputeFiles(sbyte *SearchDirectory, sbyte **FileTypeArray, int NumFileTypes, bool IgnoreWhitespace,
                                   sbyte **SubdirList, int *NumSubdirs, int *Input2_Count, int *Input1_Count)
    {
        string StringDirectory = null;
        // A failed conversion is reported as code 18, the out-of-memory message.
        try { StringDirectory = new string(SearchDirectory); }
        catch (Exception) { return 18; }

        int Status;

        /* Check that directory exists */
        if (!Directory.Exists(StringDirectory))
        {
            // Code 33 maps to "Version directory does not exist." In this case the counts are left
            // untouched.
            return 33;
        }

        /* Initialize stats to zero */
        *NumSubdirs = 0;
        // The two line counters are optional and may be null, but NumSubdirs must always point to
        // valid storage.
        if (Input2_Count != null)
            *Input2_Count = 0;
        if (Input1_Count != null)
            *Input1_Count = 0;

        Status = ComputeFiles2(SearchDirectory, FileTypeArray, NumFileTypes, IgnoreWhitespace,
                               SubdirList, NumSubdirs, Input2_Count, Input1_Count);
        // The status is kept in StatusValue so it can be read after the call.
        StatusValue = Status;
        return Status;
    }

    /* Routine to add the files directly in a directory whose names match a file type to the file list
     * and count their lines */
    public unsafe int ComputeFiles2(sbyte *SearchDirectory, sbyte **FileTypeArray, int NumFileTypes, bool IgnoreWhitespace,
                                    sbyte **SubdirList, int *NumSubdirs, int *Input2_Count, int *Input1_Count)
    {
        int i, Status, NumLines;
        string[] FileNames = Directory.GetFiles(new string(SearchDirectory));
        Regex[] FileTypes = new Regex[NumFileTypes];

        /* A file type is a wildcard pattern such as *.c, matched whatever the case */
        for (i = 0; i < NumFileTypes; i++)
            FileTypes[i] = new Regex("^" + Regex.Escape(new string(FileTypeArray[i])).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        Array.Sort(FileNames, StringComparer.Ordinal);
        foreach (string FileName in FileNames)
        {
            for (i = 0; i < NumFileTypes; i++)
                if (FileTypes[i].IsMatch(Path.GetFileName(FileName))) break;
            if (i == NumFileTypes) continue;
            if (*NumSubdirs == MAXFILES) return 30;
            if (FileName.Length > MAXPATH) return 21;
            SubdirList[*NumSubdirs] = convert_string_to_char(FileName);
            if (SubdirList[*NumSubdirs] == null) return 18;
            (*NumSubdirs)++;
            Status = ReadSourceLines(SubdirList[*NumSubdirs - 1], IgnoreWhitespace, null, &NumLines, Input2_Count != null ? 5 : 16);
            if (Status != 0) return Status;
            if (Input2_Count != null) *Input2_Count += NumLines;
            if (Input1_Count != null) *Input1_Count += NumLines;
        }
        return 0;
    }

    /* Routine to read the lines of code of a source file. Unless Lines is null, it receives a malloc'd
     * copy of each line and must hold MAXLINES entries. A file that cannot be opened gives OpenError,
     * one that cannot be read OpenError + 1. */
    unsafe public int ReadSourceLines(sbyte *FileName, bool IgnoreWhitespace, sbyte **Lines, int *NumLines, int OpenError)
    {
        sbyte *Buffer = stackalloc sbyte[MAXRECLEN];
        sbyte *Whitespace = stackalloc sbyte[] { (sbyte)' ', (sbyte)'\t', (sbyte)'\v', (sbyte)'\f', 0 };
        sbyte *Line;
        int Status = 0;
        _iobuf *TextFile = Module1.fopen(FileName, "r");

        *NumLines = 0;
        if (TextFile == null) return OpenError;
        while (Module1.feof(TextFile) == 0)
        {
            Line = fgetString(Buffer, MAXRECLEN, TextFile);
            if (Module1.ferror(TextFile) != 0)
            {
                Status = OpenError + 1;
                break;
            }
            if (IgnoreWhitespace)
            {
                /* Leading and trailing whitespace is dropped, and a blank line is no line of code */
                while (*Line == ' ' || *Line == '\t' || *Line == '\v' || *Line == '\f') Line++;
                rtrimstr(Line, Whitespace);
            }
            /* The empty string read at the end of the file is no line either */
            if (*Line == 0 && (IgnoreWhitespace || Module1.feof(TextFile) != 0)) continue;
            if (*NumLines == MAXLINES)
            {
                Status = 31;
                break;
            }
            if (Lines != null) Lines[*NumLines] = convert_string_to_char(new string(Line));
            (*NumLines)++;
        }
        Module1.fclose(TextFile);
        return Status;
    }

    /* Routine to count the lines of a file that continue from a base file: the lines that
     * FindSortedLine finds among the base file's sorted lines */
    unsafe public int CountContinuingLines(sbyte *BaseFile, sbyte *FileName, int *BaseLines, int *FileLines, int *ContLines)
    {
        int i, Status;
        sbyte *DummyString = stackalloc sbyte[MAXRECLEN];
        sbyte **Input1_File = (sbyte**) Module1.malloc((uint)(MAXLINES * sizeof(sbyte*)));
        sbyte **Input2_File = (sbyte**) Module1.malloc((uint)(MAXLINES * sizeof(sbyte*)));

        *FileLines = *ContLines = 0;
        Status = ReadSourceLines(BaseFile, true, Input1_File, BaseLines, 16);
        if (Status == 0) Status = ReadSourceLines(FileName, true, Input2_File, FileLines, 5);
        if (Status == 0)
        {
            sortStringArray(Input1_File, *BaseLines, true, DummyString);
            for (i = 0; i < *FileLines; i++)
                if (FindSortedLine(Input2_File[i], Input1_File, *BaseLines, true, DummyString) >= 0) (*ContLines)++;
        }
        freeStringArray(Input1_File, *BaseLines);
        freeStringArray(Input2_File, *FileLines);
        Module1.free(Input1_File);
        Module1.free(Input2_File);
        return Status;
    }

    /* Routine to compare each version with its base, the first version or the previous one, filling
     * one row of CLOC_array a version. It returns 0 or an error code. */
    unsafe public int CompareVersions(bool CompareToFirst)
    {
        int i, Status;

        CLOC_array = new int[NumVersions, CLOC_columns.Length];
        NumCompletedVersions = 0;
        for (i = 0; i < NumVersions; i++)
        {
            /* The first version is compared with itself */
            Status = CompareVersion(i, (CompareToFirst || i == 0) ? 0 : i - 1);
            if (Status != 0) return Status;
            NumCompletedVersions++;
        }
        return 0;
    }

    /* Routine to list the files of a version, in its subdirectories too when SubdirList says so */
    unsafe private int ListVersionFiles(int Version, sbyte **FileList, int *NumFiles, int *Input2_Count, int *Input1_Count)
    {
        int Status = ComputeFiles(VersionDirList[Version], FileTypeArray, NumFileTypes, true, FileList, NumFiles, Input2_Count, Input1_Count);
        if (Status != 0 || !SubdirList[Version]) return Status;

        string[] Directories = Directory.GetDirectories(new string(VersionDirList[Version]), "*", SearchOption.AllDirectories);
        Array.Sort(Directories, StringComparer.Ordinal);
        foreach (string DirectoryName in Directories)
        {
            sbyte *SearchDirectory = convert_string_to_char(DirectoryName);
            Status = ComputeFiles2(SearchDirectory, FileTypeArray, NumFileTypes, true, FileList, NumFiles, Input2_Count, Input1_Count);
            Module1.free(SearchDirectory);
            if (Status != 0) break;
        }
        return Status;
    }

    /* Routine to compare one version with its base and fill the version's row of CLOC_array */
    unsafe private int CompareVersion(int Version, int Base)
    {
        int NumBase = 0, NumFiles = 0, BaseLOC = 0, LOC = 0, BaseLines, FileLines, ContLines, Changed, j, Status;
        sbyte **BaseList = (sbyte**) Module1.malloc((uint)(MAXFILES * sizeof(sbyte*)));
        sbyte **FileList = (sbyte**) Module1.malloc((uint)(MAXFILES * sizeof(sbyte*)));
        int[] Partner = null;

        ContLineArray = (int*) Module1.malloc((uint)(MAXFILES * sizeof(int)));
        Status = ListVersionFiles(Base, BaseList, &NumBase, null, &BaseLOC);
        if (Status == 0) Status = ListVersionFiles(Version, FileList, &NumFiles, &LOC, null);
        if (Status == 0)
        {
            Partner = new int[NumFiles];
            Status = PairFiles(Version, Base, BaseList, NumBase, FileList, NumFiles, Partner);
        }
        for (j = 0; Status == 0 && j < NumFiles; j++)
        {
            ContLineArray[j] = 0;
            if (Partner[j] < 0)
            {   /* A new file */
                Status = ReadSourceLines(FileList[j], true, null, &FileLines, 5);
                CLOC_array[Version, 2]++;
                CLOC_array[Version, 6] += FileLines;
                continue;
            }
            Status = CountContinuingLines(BaseList[Partner[j]], FileList[j], &BaseLines, &FileLines, &ContLines);
            ContLineArray[j] = ContLines;
            CLOC_array[Version, 8]++;
            CLOC_array[Version, 10] += ContLines;
            /* Changed lines: the file's lines that do not continue, and the base lines that are gone */
            Changed = (FileLines - ContLines) + Math.Max(BaseLines - ContLines, 0);
            if (Changed <= MaxLinesChanged && Changed * 100 <= MaxPercentChanged * Math.Max(FileLines, BaseLines))
            {   /* An unmodified pair */
                CLOC_array[Version, 13]++;
                CLOC_array[Version, 11] += FileLines;
            }
            else
            {
                CLOC_array[Version, 9]++;
                CLOC_array[Version, 12] += FileLines;
            }
        }
        CLOC_array[Version, 0] = NumBase;
        CLOC_array[Version, 1] = NumFiles;
        CLOC_array[Version, 3] = BaseLOC;
        CLOC_array[Version, 4] = LOC;
        CLOC_array[Version, 5] = LOC - CLOC_array[Version, 10];
        CLOC_array[Version, 7] = NumBase - CLOC_array[Version, 8];

        freeStringArray(BaseList, NumBase);
        freeStringArray(FileList, NumFiles);
        Module1.free(BaseList);
        Module1.free(FileList);
        Module1.free(ContLineArray);
        ContLineArray = null;
        return Status;
    }

    /* Routine to pair the files of a version with the base files: by relative path first, then the
     * files left on both sides of a directory by content. Partner receives the base file of each file,
     * or -1. */
    unsafe private int PairFiles(int Version, int Base, sbyte **BaseList, int NumBase, sbyte **FileList, int NumFiles, int[] Partner)
    {
        int j, k;
        char[] Separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        string[] BasePaths = new string[NumBase], FilePaths = new string[NumFiles];
        bool[] BasePaired = new bool[NumBase];
        Dictionary<string, int> BaseIndex = new Dictionary<string, int>();
        int BaseRoot = new string(VersionDirList[Base]).Length, FileRoot = new string(VersionDirList[Version]).Length;

        for (k = 0; k < NumBase; k++)
        {
            BasePaths[k] = new string(BaseList[k]).Substring(BaseRoot).TrimStart(Separators);
            BaseIndex[BasePaths[k]] = k;
        }
        for (j = 0; j < NumFiles; j++)
        {
            FilePaths[j] = new string(FileList[j]).Substring(FileRoot).TrimStart(Separators);
            Partner[j] = BaseIndex.TryGetValue(FilePaths[j], out k) ? k : -1;
            if (Partner[j] >= 0) BasePaired[k] = true;
        }

        foreach (string DirectoryName in Enumerable.Range(0, NumFiles).Where(x => Partner[x] < 0)
                                                    .Select(x => Path.GetDirectoryName(FilePaths[x])).Distinct().ToList())
        {
            int[] Left1 = Enumerable.Range(0, NumBase).Where(x => !BasePaired[x] && Path.GetDirectoryName(BasePaths[x]) == DirectoryName).ToArray();
            int[] Left2 = Enumerable.Range(0, NumFiles).Where(x => Partner[x] < 0 && Path.GetDirectoryName(FilePaths[x]) == DirectoryName).ToArray();
            if (Left1.Length == 0) continue;
            int Status = PairByContent(BaseList, Left1, FileList, Left2, Partner);
            if (Status != 0) return Status;
        }
        return 0;
    }

    /* Routine to pair the files left on both sides of a directory by content, through SimMatrix and
     * MatrixCalc. A pairing counts when more than 50 percent of the file's lines continue. */
    unsafe private int PairByContent(sbyte **BaseList, int[] Left1, sbyte **FileList, int[] Left2, int[] Partner)
    {
        int j, k, s, t, Status, BaseLines, FileLines, ContLines;
        int Smaller = Math.Min(Left1.Length, Left2.Length), Larger = Math.Max(Left1.Length, Left2.Length);
        bool BaseIsSmaller = Left1.Length <= Left2.Length;
        double Pairings = 1;
        float_chain Optimum;
        float_chain *Node, NextNode;

        /* MatrixCalc tries Larger * (Larger - 1) * ... * (Larger - Smaller + 1) pairings */
        for (k = 0; k < Smaller; k++) Pairings *= Larger - k;
        if (Pairings > MAXPAIRINGS) return 29;

        SimMatrix = new float[Left1.Length, Left2.Length];
        MatchLineMatrix = new int[Left1.Length, Left2.Length];
        for (k = 0; k < Left1.Length; k++)
            for (j = 0; j < Left2.Length; j++)
            {
                Status = CountContinuingLines(BaseList[Left1[k]], FileList[Left2[j]], &BaseLines, &FileLines, &ContLines);
                if (Status != 0) return Status;
                MatchLineMatrix[k, j] = ContLines;
                SimMatrix[k, j] = (FileLines == 0) ? 0 : ContLines * 100.0f / FileLines;
            }
        fixed (float *Matrix = SimMatrix) MatrixCalc(Matrix, Left1.Length, Left2.Length, &Optimum);

        /* The chain gives the score of each pairing along the smaller side. The partner is the first
         * unused file on the other side with that score. */
        bool[] Used = new bool[Larger];
        for (s = 0, Node = &Optimum; s < Smaller && Node != null; s++, Node = Node->next)
        {
            for (t = 0; t < Larger; t++)
                if (!Used[t] && (BaseIsSmaller ? SimMatrix[s, t] : SimMatrix[t, s]) == Node->max) break;
            if (t == Larger) continue;
            Used[t] = true;
            if (Node->max > 50)
            {
                if (BaseIsSmaller) Partner[Left2[t]] = Left1[s];
                else Partner[Left2[s]] = Left1[t];
            }
        }
        for (Node = Optimum.next; Node != null; Node = NextNode)
        {
            NextNode = Node->next;
            Module1.free(Node);
        }
        return 0;
    }

    /* Routine to compare two strings in strcmp order. Without caseSensitive the letters compare
     * case-blind. DummyString is a scratch buffer of MAXRECLEN bytes that this routine does not need. */
    unsafe public int CompareStrings(sbyte *string1, sbyte *string2, sbyte *DummyString, bool caseSensitive)
    {
        int Char1, Char2;
        do
        {
            Char1 = (byte) *string1++;
            Char2 = (byte) *string2++;
            if (!caseSensitive)
            {
                Char1 = Char.ToLowerInvariant((char) Char1);
                Char2 = Char.ToLowerInvariant((char) Char2);
            }
        } while (Char1 == Char2 && Char1 != 0);
        return Char1 - Char2;
    }

    /* Routine to sort an array of strings in CompareStrings order */
    unsafe public void sortStringArray(sbyte **StringArray, int arrayLength, bool caseSensitive, sbyte *DummyString)
    {
        int i;
        IntPtr[] Sorted = new IntPtr[arrayLength];
        for (i = 0; i < arrayLength; i++) Sorted[i] = (IntPtr) StringArray[i];
        Array.Sort(Sorted, (a, b) => CompareStrings((sbyte*) a, (sbyte*) b, DummyString, caseSensitive));
        for (i = 0; i < arrayLength; i++) StringArray[i] = (sbyte*) Sorted[i];
    }
    #endregion

    #region End_comparison
    /* Called when error occurs during comparison or when done with comparison
    * Needed to clean up variables */
    unsafe public void EndComparison()
    {
        int i;

        // Each string is freed before the array that holds it. The counts bound these loops, so
        // they must match what was allocated.
        for (i = 0; i < NumVersions; i++) Module1.free(VersionDirList[i]);
        NumVersions = 0;
        Module1.free(VersionDirList);
        Module1.free(SubdirList);

        for (i = 0; i < NumFileTypes; i++) Module1.free(FileTypeArray[i]);
        Module1.free(FileTypeArray);
        NumFileTypes = 0;
    }
    #endregion

    /* Routine to do binary search of sorted string array */
    unsafe public int FindSortedLine(sbyte *string1, sbyte **Input_File, int MaxCount, bool caseSensitive, sbyte *DummyString)
    {
        // Binary search over Input_File, which must be sorted in the order CompareStrings uses. It
        // returns the index of the first equal entry, or -1. DummyString is passed through to
        // CompareStrings unchanged.
        int i = 0, j;
        int compare;
        while (MaxCount != 0) {
            // Probe the middle; with MaxCount 5 this is index 2.
            i = (MaxCount / 2);

            compare = CompareStrings(string1, Input_File[i], DummyString, caseSensitive);

            if (compare == 0) { /* Found a match, but we are not guaranteed to */
                /* return the first such match. */
                /* backtrack to the first match */
                j = i - 1;
                if (j >= 0) {
                    while ((CompareStrings(string1, Input_File[j], DummyString, caseSensitive) == 0))
                    {
                        j--;
                        if (j < 0) break;
                    }
                }
                return (j + 1);
            } else if (compare > 0) {
                // When the probe is the last element and string1 sorts after it, no larger entry
                // remains.
                if (i == MaxCount - 1) return -1;
                /* Search only the upper half of the list */
                j = FindSortedLine(string1, Input_File + i + 1, MaxCount - i - 1, caseSensitive, DummyString);
                // The recursive result counts from element i+1, so it is shifted back; for
                // example, i 2 and sub-result 1 give index 4.
                if (j >= 0) j = i + j + 1;
                return j;
            } else {
                // When the probe is the first element and string1 sorts before it, no smaller
                // entry remains.
                if (i == 0) return -1;
                /* b) Search only the lower half of the list */
                MaxCount = i;
            }
        }
        return (-1);
    }

    /* Routine to read a string from a text file until an end-of-line is reached */
    unsafe public sbyte* fgetString(sbyte *string_, int MaxLength, _iobuf *TextFile)
    {
        // Reads one line into string_, which must hold MaxLength bytes: at most MaxLength-1
        // characters plus a terminator. It returns string_. When nothing remains the string is
        // empty, so callers must check feof to tell this from a blank line.
        sbyte Character;
        int i = 0;
        bool LongLine = false;
        Character = (sbyte) Module1.getc(TextFile);
        // feof is tested after each getc, so the end-of-file value from getc is never stored.
        while (Module1.feof(TextFile) == 0)
        {
            if (Module1.ferror(TextFile) != 0)
                break;
            switch (Character)
            {
                // Carriage returns are dropped so CRLF and LF lines read the same.
                case (int)'\r': break;
                case (int)'\n': /* End of line. */
                    /* Next time a fgetString() will start at the beginning of a new line */
                    string_[i] = 0;
                    return string_;
                default:
                    // Character is signed, so bytes 128 to 255 are negative and fall outside
                    // 1..126, along with 0 and 127.
                    if (Character >= 1 && Character <= 126)
                    { /* Skip non-ASCII characters */
                        string_[i] = Character;
                        i++;
                        // The line is cut here rather than written past the buffer.
                        if (i == MaxLength - 1) /* String exceeds limit */
                        { /* Strings are all MAXRECLEN in length, so we should never reach this point. */
                            if (LongLine && Module1.feof(TextFile) == 0 && Module1.ferror(TextFile) == 0) Module1.getc(TextFile);
                            string_[i] = 0;
                            return string_;
                        }
                    }
                    else LongLine = true;
                    break;
            }
            Character = (sbyte) Module1.getc(TextFile);
        }
        string_[i] = 0;
        return string_;
    }
    /* Routine to free array of strings. */
    unsafe public void freeStringArray(sbyte **StringArray, int arrayLength)
    {
        // Frees the strings from last to first but not the array itself. A length of zero or less
        // frees nothing.
        if (arrayLength > 0)
        {
            sbyte** p = StringArray + arrayLength - 1;
            while (true)
            {
                Module1.free(*p);
                arrayLength = arrayLength - 1;
                if (arrayLength <= 0)
                    break;
                p = p - 1;
            }
        }
    }

    /* Routine to copy a string into a malloc'd, null-terminated buffer; null when out of memory */
    unsafe public sbyte* convert_string_to_char(string String1)
    {
        byte[] Bytes = Encoding.Default.GetBytes(String1);
        sbyte *Buffer = (sbyte*) Module1.malloc((uint)(Bytes.Length + 1));
        if (Buffer == null) return null;
        Marshal.Copy(Bytes, 0, (IntPtr) Buffer, Bytes.Length);
        Buffer[Bytes.Length] = 0;
        return Buffer;
    }

    /* Routine to write a text file through the C runtime: OpenError when it cannot be opened,
     * WriteError when it cannot be written */
    unsafe private int WriteTextFile(sbyte *FileName, string Text, int OpenError, int WriteError)
    {
        int Status = 0;
        _iobuf *TextFile = Module1.fopen(FileName, "w");
        if (TextFile == null) return OpenError;
        sbyte *Buffer = convert_string_to_char(Text);
        if (Buffer == null || Module1.fputs(Buffer, TextFile) < 0) Status = WriteError;
        Module1.free(Buffer);
        if (Module1.fclose(TextFile) != 0) Status = WriteError;
        return Status;
    }

    /* Routine to write a configuration file, one setting a line */
    unsafe public int WriteCMCfile(sbyte *CMCfilename, sbyte *pattern, sbyte **srcDir, int count, bool *addDir,
                                   bool addFirstVer, int maxpct, int maxlines)
    {
        string Text = "FileTypes=" + new string(pattern) + "\nCompareTo=" + (addFirstVer ? "First" : "Previous") +
                      "\nMaxPercent=" + maxpct + "\nMaxLines=" + maxlines + "\n";
        for (int i = 0; i < count; i++) Text += "Folder=" + (addDir[i] ? "1 " : "0 ") + new string(srcDir[i]) + "\n";
        return WriteTextFile(CMCfilename, Text, 3, 3);
    }

    /* Routine to read a configuration file that WriteCMCfile wrote: 3 when it cannot be opened, 4 when
     * it cannot be read, 2 for a line it cannot parse */
    public int ReadCMCfile(string CMCfilename, out string pattern, List<string> srcDir, List<bool> addDir,
                           out bool addFirstVer, out int maxpct, out int maxlines)
    {
        string[] Lines;
        string Value;
        int Split;

        pattern = "";
        addFirstVer = true;
        maxpct = maxlines = 0;
        if (!File.Exists(CMCfilename)) return 3;
        try { Lines = File.ReadAllLines(CMCfilename, Encoding.Default); }
        catch (Exception) { return 4; }
        foreach (string Line in Lines)
        {
            if (Line.Trim().Length == 0) continue;
            Split = Line.IndexOf('=');
            if (Split < 0) return 2;
            Value = Line.Substring(Split + 1);
            switch (Line.Substring(0, Split))
            {
                case "FileTypes":
                    pattern = Value;
                    break;
                case "CompareTo":
                    if (Value != "First" && Value != "Previous") return 2;
                    addFirstVer = (Value == "First");
                    break;
                case "MaxPercent":
                    if (!int.TryParse(Value, out maxpct)) return 2;
                    break;
                case "MaxLines":
                    if (!int.TryParse(Value, out maxlines)) return 2;
                    break;
                case "Folder":
                    /* 1: subdirectories included, 0: not; then the folder */
                    if (Value.Length < 3 || (Value[0] != '0' && Value[0] != '1') || Value[1] != ' ') return 2;
                    addDir.Add(Value[0] == '1');
                    srcDir.Add(Value.Substring(2));
                    break;
                default:
                    return 2;
            }
        }
        return 0;
    }

    /* Routine to write the CLOC figures of the completed versions to the spreadsheet file SSFilename */
    unsafe public int WriteSSfile()
    {
        int i, k;
        string Folder, Text = "Version,Folder," + string.Join(",", CLOC_columns) + "\n";
        for (i = 0; i < NumCompletedVersions; i++)
        {
            Folder = new string(VersionDirList[i]);
            if (Folder.IndexOfAny(new char[] { ',', '"' }) >= 0) Folder = "\"" + Folder.Replace("\"", "\"\"") + "\"";
            Text += i + "," + Folder;
            for (k = 0; k < CLOC_columns.Length; k++) Text += "," + CLOC_array[i, k];
            Text += "\n";
        }
        return WriteTextFile(SSFilename, Text, 23, 25);
    }

    /* Routine to get return values for function */
    unsafe public string getErrorMessage(int ErrorValue)
    {
        string ErrorString = null;

        // Code 0 means success and yields null, so callers must check before showing the text.
        // Codes not listed give "Unknown error."
        switch (ErrorValue)
        {
            case 0: break;
            case 1:
                ErrorString = ("Routine was given bad input parameters.");
                break;
            case 2:
                ErrorString = ("Badly formatted command file.");
                break;
            case 3:
                ErrorString = ("Error opening command file.");
                break;
            case 4:
                ErrorString = ("Error reading command file.");
                break;
            case 5:
                ErrorString = ("Error opening input file 2.");
                break;
            case 6:
                ErrorString = ("Error reading input file 2.");
                break;
            case 7:
                // The text comes from CrypKey_ErrString, which must hold a null-terminated message
                // when code 7 is looked up. CRYP_GetSiteCode and CRYP_SaveSiteKey return 7 after
                // ExplainErr2 writes into their ErrString argument.
                ErrorString = new string(CrypKey_ErrString);
                ErrorString = "License error: " + ErrorString + ". Contact Northwind Software for a license.";
                break;
            case 8:
                ErrorString = "License error: not enough licenses to perform this function. Contact Northwind Software for a license.";
                break;
            case 9:
                ErrorString = "License error: this option is not licensed. Contact Northwind Software for a license.";
                break;
            case 10:
                ErrorString = "The version of CrypKey being used is not secure. Contact Northwind Software for a license.";
                break;
            case 11:
                ErrorString = ("Error opening debug file.");
                break;
            case 12:
                ErrorString = ("Generic file copying error.");
                break;
            case 13:
                ErrorString = ("Generic file open error.");
                break;
            case 14:
                ErrorString = ("Generic file read error.");
                break;
            case 15:
                ErrorString = ("File type not entered.");
                break;
            case 16:
                ErrorString = ("Error opening input file 1.");
                break;
            case 17:
                ErrorString = ("Error reading input file 1.");
                break;
            case 18:
                ErrorString = ("Out of memory error.");
                break;
            case 19:
                ErrorString = "Maximum lines must be an integer between 0 and " + 1000 + ".";
                break;
            case 20:
                ErrorString = "Maximum percent must be an integer between 0 and " + 99 + ".";
                break;
            case 21:
                ErrorString = ("File path has too many characters.");
                break;
            case 22:
                ErrorString = ("Badly formed spreadsheet file.");
                break;
            case 23:
                ErrorString = ("Error opening spreadsheet file.");
                break;
            case 24:
                ErrorString = ("Error reading spreadsheet file.");
                break;
            case 25:
                ErrorString = ("Error writing spreadsheet file.");
                break;
            case 26:
                ErrorString = ("Cannot find temporary folder.");
                break;
            case 27:
                ErrorString = ("Too few folders are specified for comparison.");
                break;
            case 28:
                ErrorString = ("Maximum number of file types exceeded.");
                break;
            case 29:
                ErrorString = ("Maximum number of files per directory exceeded.");
                break;
            case 30:
                ErrorString = ("Maximum number of files per version exceeded.");
                break;
            case 31:
                ErrorString = ("Maximum number of source code lines exceeded.");
                break;
            case 32:
                ErrorString = ("Too many versions to compare.");
                break;
            case 33:
                ErrorString = ("Version directory does not exist.");
                break;
            default:
                ErrorString = ("Unknown error.");
                break;
        }

        return ErrorString;
    }

    /* Routine to find the optimum pairing of rows and columns of a similarity matrix. */
    unsafe public float MatrixCalc(float *SimMatrix, int row, int col, float_chain *optimum)
    {
        // Exhaustive search for the pairing of rows with columns that gives the largest total
        // score. Each row and column is used at most once, and min(row, col) pairs are made. It
        // returns that total and fills optimum as a chain: optimum->max holds the score of the
        // first pairing, and each next node holds the score of the following one. The matrix is
        // row-major, row by col. Work grows factorially with the smaller dimension.
        int i, j, k;
        float Value, max = 0;
        float_chain **list;
        float_chain *thisItem, nextItem;
        float *SubMatrix, pSim, pLine, pSrc, pDest, pNode;

        // The caller owns the optimum node. Every node after it is allocated here and must be
        // released with free.
        optimum->max = 0;
        optimum->next = null;

        // The longer side is iterated. With more rows, each row in turn is paired with column 0;
        // otherwise row 0 is paired with each column. Recursion stops at one row or one column.
        if (row > col) {
            list = (float_chain**) Module1.malloc((uint)(row * sizeof(float_chain*)));
            pSim = SimMatrix;
            for (i = 0; i < row; i++, pSim += col) {
                Value = *pSim;
                // Pruning bound: the remaining col-1 pairings can add at most (col-1)*100, which
                // holds only if every score is at most 100. For example, with a best total of 170
                // and two columns, a first score of 10 can reach at most 110 and is skipped.
                if (max < Value + (col - 1) * 100.0) { /* Otherwise this wouldn't be the optimum solution */

                    if (col > 1) {
                        /* Build the matrix without row i and the first column */
                        SubMatrix = (float*) Module1.malloc((uint)((row - 1) * (col - 1) * sizeof(float)));
                        pDest = SubMatrix;
                        // Starting one element in skips column 0 of every copied row.
                        pLine = SimMatrix + 1;
                        for (j = 0; j < row; j++, pLine += col) {
                            if (j != i) {
                                pSrc = pLine;
                                for (k = 1; k < col; k++) *pDest++ = *pSrc++;
                            }
                        }
                        // This node is filled by the recursive call with the best pairing of the
                        // smaller matrix.
                        list[i] = (float_chain*) Module1.malloc((uint)sizeof(float_chain));
                        Value = MatrixCalc(SubMatrix, row - 1, col - 1, list[i]) + Value;
                        Module1.free(SubMatrix);
                    } else {
                        list[i] = null;
                    }
                    // Because the test is >=, a later choice with an equal total replaces the
                    // earlier one. The old best chain is freed before the new one is attached.
                    if (Value >= max) { /* save optimum */
                        thisItem = optimum->next;
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free(thisItem);
                            thisItem = nextItem;
                        }
                        optimum->max = *pSim;
                        optimum->next = list[i];
                        max = Value;
                    } else { /* discard intermediate results */
                        // The losing chain, including the list[i] node itself, is freed.
                        thisItem = list[i];
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free(thisItem);
                            thisItem = nextItem;
                        }
                    }
                }
            }
        } else {
            list = (float_chain**) Module1.malloc((uint)(col * sizeof(float_chain*)));
            for (i = 0; i < col; i++) {
                Value = SimMatrix[i];
                if (max < Value + (row - 1) * 100.0) { /* Otherwise this wouldn't be the optimum solution */

                    if (row > 1) {
                        /* Build the matrix without column i and the first row */
                        SubMatrix = (float*) Module1.malloc((uint)((col - 1) * (row - 1) * sizeof(float)));
                        pDest = SubMatrix;
                        // Starting one row down skips row 0.
                        pLine = SimMatrix + col;
                        for (j = 0; j < col; j++, pLine++) {
                            if (j != i) {
                                pSrc = pLine;
                                pNode = pDest;
                                // Columns are copied one at a time, and pNode steps col-1 per row,
                                // so the submatrix stays row-major.
                                for (k = 1; k < row; k++, pSrc += col, pNode += col - 1) *pNode = *pSrc;
                                pDest++;
                            }
                        }
                        list[i] = (float_chain*) Module1.malloc((uint)sizeof(float_chain));
                        Value = MatrixCalc(SubMatrix, row - 1, col - 1, list[i]) + Value;
                        Module1.free(SubMatrix);
                    } else {
                        list[i] = null;
                    }
                    if (Value >= max) { /* save optimum */
                        thisItem = optimum->next;
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free(thisItem);
                            thisItem = nextItem;
                        }
                        optimum->max = SimMatrix[i];
                        optimum->next = list[i];
                        max = Value;
                    } else { /* discard intermediate results */
                        thisItem = list[i];
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free(thisItem);
                            thisItem = nextItem;
                        }
                    }
                }
            }
        }

        Module1.free(list);
        // For example, [[90,10],[20,80]] gives 170 with the chain 90 then 80. A 1x1 matrix holding
        // 0 leaves optimum at 0 with no chain.
        return max;
    }

    /* Round the float argument to an integer. */
    public int round(float number)
    {
        // Adds one when the fraction is 0.5 or more, so 2.5 gives 3 and 2.49 gives 2. The cast
        // truncates toward zero, so -2.7 gives -2.
        int truncated = (int)number;

        if ((number - truncated) >= 0.5)
        {
            return truncated + 1;
        }
        else
        {
            return truncated;
        }
    }
    /* Remove trailing characters. */
    unsafe public sbyte* rtrimstr(sbyte *string1, sbyte *whitespace)
    {
        // Removes, in place, every trailing character that appears in whitespace, then returns
        // string1. For example, "abc \t" with " \t" becomes "abc". An empty string or an empty
        // whitespace set leaves the string unchanged.
        uint Length;
        sbyte *posptr, ptr;

        /* Find string length */
        posptr = string1;
        while (*posptr != 0) posptr++;
        Length = (uint)(posptr - string1);

        if (Length > 0)
        {
            for (; ; )
            {
                ptr = whitespace;
                while (*ptr != 0) ptr++;
                uint whitespaceLength = (uint)(ptr - whitespace);
                uint Index = 0;
                while (Index < whitespaceLength)
                {
                    if (*(string1 + Length - 1) == *(whitespace + Index)) break;
                    Index++;
                }
                // Writing a terminator over the last character shortens the string by one before
                // the next pass.
                if (Index < whitespaceLength) /* Then, we removed a trailing character */
                    *(string1 + Length - 1) = 0;
                else return string1;
                if (*(string1 + Length - 1) != 0) break;
                Length--;
                if (Length <= 0) break;
            }
        }

        return string1;
    }

    /* Debug line */
    unsafe public void TurnOffDebug()
    {
        // The filename and the file are released together, and only when a debug file is open.
        if (DebugFile != null)
        {
            Module1.free(DebugFilename);
            Module1.fclose(DebugFile);
        }
    }

    /* CrypKey master functions */
    public int CRYP_CheckLicense()
    {
        // Code 9 is the message for an option that is not licensed.
        if (Module1.GetAuthorization2(0) == 0)
        {
            return 0;
        }
        return 9;
    }

    public int CRYP_CheckCrypKeyVersion()
    {
        // Code 10 is the value getErrorMessage reports as an insecure CrypKey version.
        int CrypVerValue = Module1.CrypkeyVersion();

        // check for required key file version 7.6
        if (CrypVerValue >= 76)
        {
            return 0;
        }
        else
        {
            // if less than 7.6 send back an error value of 10
            return 10;
        }
    }

    public void CRYP_EndCrypkey()
    {
        // EndCrypkey is called only after initialization was recorded.
        if (CrypKeyInitialized)
        {
            Module1.EndCrypkey();
        }
    }

    public int CRYP_GetLicenseDays()
    {
        // Returns 0 when authorization fails or the license is not of type 1, and -1 when
        // Get1RestInfo(1) reports 0. For type 1 the result is value 2 minus value 3; for example,
        // 30 and 12 give 18.
        int LicenseCount;

        // Get authorization id, then check license type
        if (Module1.GetAuthorization2(0) != 0)
        {
            return 0;
        }

        LicenseCount = Module1.Get1RestInfo(0x1);

        if (LicenseCount == 0)
        {
            return -1;
        }

        // Check for a license resulting in this conditional
        if (LicenseCount == 0x1)
        {
            return Module1.Get1RestInfo(2) - Module1.Get1RestInfo(3);
        }
        else
        {
            return 0;
        }
    }


    unsafe public int CRYP_GetSiteCode(sbyte* ErrString, sbyte* SiteCode)
    {
        int Status;

        // On failure, ExplainErr2 writes an explanation into ErrString. Code 7 tells
        // getErrorMessage to build a license message.
        Status = Module1.GetSiteCode(SiteCode);
        if (Status != 0)
        {
            Module1.ExplainErr2(2, Status, ErrString);
            return 7; // license error 
        }

        return 0; // no errors

    }

    unsafe public int CRYP_SaveSiteKey(sbyte* ErrString, sbyte* SiteKey)
    {
        int Status;

        // Failure handling matches CRYP_GetSiteCode, with code 7 returned after ExplainErr2 fills
        // ErrString.
        Status = Module1.SaveSiteKey(SiteKey);
        if (Status != 0)
        {
            Module1.ExplainErr2(3, Status, ErrString);
            return 7; // license error
        }

        return 0; // no errors
    }
}
