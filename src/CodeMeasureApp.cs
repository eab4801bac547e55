using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Microsoft.VisualC;

using System.IO;

unsafe public partial class CodeMeasureApp : IDisposable
{
    /* Routine to clean-up */
    private unsafe void CleanUp()
    {
        Module1.free((void*)CrypKey_ErrString);
    }

    /* Constructor */
    unsafe public CodeMeasureApp()
    {
        // The buffer holds up to 100 characters plus a terminator. CleanUp frees it, so it must
        // stay allocated until Dispose.
        CrypKey_ErrString = (sbyte*) Module1.malloc(101);
    }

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
    #endregion

    #region End_comparison
    /* Called when error occurs during comparison or when done with comparison
    * Needed to clean up variables */
    unsafe public void EndComparison()
    {
        int i;

        // Each string is freed before the array that holds it. The counts bound these loops, so
        // they must match what was allocated.
        for (i = 0; i < NumVersions; i++) Module1.free((void*)VersionDirList[i]);
        NumVersions = 0;
        Module1.free((void*)VersionDirList);
        Module1.free((void*)SubdirList);

        for (i = 0; i < NumFileTypes; i++) Module1.free((void*)FileTypeArray[i]);
        Module1.free((void*)FileTypeArray);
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
                    if (LongLine && Module1.feof(TextFile) == 0 && Module1.ferror(TextFile) == 0) Module1.getc(TextFile);
                    /* Next time a fgetString() will start at the beginning of a new line */
                    string_[i] = (sbyte) 0;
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
                            string_[i] = (sbyte) 0;
                            return string_;
                        }
                    }
                    else LongLine = true;
                    break;
            }
            Character = (sbyte) Module1.getc(TextFile);
        }
        string_[i] = (sbyte) 0;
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
                Module1.free((void*)*p);
                arrayLength = arrayLength - 1;
                if (arrayLength <= 0)
                    break;
                p = p - 1;
            }
        }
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
                        Module1.free((void*)SubMatrix);
                    } else {
                        list[i] = null;
                    }
                    // Because the test is >=, a later choice with an equal total replaces the
                    // earlier one. The old best chain is freed before the new one is attached.
                    if (Value >= max) { /* save optimum */
                        thisItem = optimum->next;
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free((void*)thisItem);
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
                            Module1.free((void*)thisItem);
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
                        Module1.free((void*)SubMatrix);
                    } else {
                        list[i] = null;
                    }
                    if (Value >= max) { /* save optimum */
                        thisItem = optimum->next;
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free((void*)thisItem);
                            thisItem = nextItem;
                        }
                        optimum->max = SimMatrix[i];
                        optimum->next = list[i];
                        max = Value;
                    } else { /* discard intermediate results */
                        thisItem = list[i];
                        while (thisItem != null) {
                            nextItem = thisItem->next;
                            Module1.free((void*)thisItem);
                            thisItem = nextItem;
                        }
                    }
                }
            }
        }

        Module1.free((void*)list);
        // For example, [[90,10],[20,80]] gives 170 with the chain 90 then 80. A 1x1 matrix holding
        // 0 leaves optimum at 0 with no chain.
        return max;
    }

    /* Round the float argument to an integer. */
    public int round(float number)
    {
        // Adds one when the fraction is 0.5 or more, so 2.5 gives 3 and 2.49 gives 2. The cast
        // truncates toward zero, so -2.7 gives -2.
        int numeratorFloat = (int)number;

        if ((number - (float)numeratorFloat) >= 0.5)
        {
            return numeratorFloat + 1;
        }
        else
        {
            return numeratorFloat;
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
        while (*posptr != (sbyte) 0) posptr++;
        Length = (uint)(posptr - string1);

        if (Length > 0)
        {
            for (; ; )
            {
                ptr = whitespace;
                while (*ptr != (sbyte) 0) ptr++;
                uint whitespaceLength = (uint)(ptr - whitespace);
                uint Index = (uint)0;
                while (Index < whitespaceLength)
                {
                    if (*(string1 + Length - 1) == *(whitespace + Index)) break;
                    Index++;
                }
                // Writing a terminator over the last character shortens the string by one before
                // the next pass.
                if (Index < whitespaceLength) /* Then, we removed a trailing character */
                    *(string1 + Length - 1) = (sbyte)0;
                else return string1;
                if (*(string1 + Length - 1) != (sbyte)0) break;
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
            Module1.free((void*)DebugFilename);
            Module1.fclose(DebugFile);
        }
    }

    /* CrypKey master functions */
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
