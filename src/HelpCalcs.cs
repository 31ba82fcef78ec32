/*
 * Decides at run time whether the program holds a usable license and, from the product name stored
 * in that license, how many concurrent jobs and table rows it may use. CheckLicense loads a
 * file-stored license and falls back to the built-in evaluation code. On success, applyPermissions
 * copies the user data and limits into shared static fields; otherwise the method may show
 * Form_GetLicense. Calculation code calls CheckTableRowSize before accepting a table, and brackets
 * its work with the Wait_/Release_ pairs, which cap concurrency at maxThreads through named system
 * semaphores. Each of these limit checks returns early for the last entry of productTitles, so
 * that product has no row or thread cap.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using LogicNP.CryptoLicensing;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;

namespace NorviMex
{
    public sealed class HelpCalcs
    {
        // ------------------------ LICENSING ---------------------------
        // USER LICENSING -->

        internal static readonly string
            Company = "Northwind Analytics Group (NAG)",
            Contact = "contact@northwind-analytics.example",
            Release = "2024-03-01";

        /// <summary>
        /// Stays empty until applyPermissions sets it. Until then the semaphore methods see no
        /// match with the uncapped title and apply the default maxThreads of 3.
        /// </summary>
        internal static string ProductName = "";

        internal static readonly string PermittedUse =
            "LICENSED TEST VERSION OF THE DALSATO ALGORITHMS. NON-COMMERCIAL APPLICATION ONLY!";

        /// <summary>
        /// Filled from the license's user data by applyPermissions. CheckLicenseValidity_WebService
        /// sends them encrypted.
        /// </summary>
        internal static string
            transactionID = "",
            user_Name = "",
            user_Email = "",
            user_Organisation = "";

        /// <summary>
        /// validation_key is assigned to every CryptoLicense built here, including the web-service
        /// one. eval_license_code is the built-in license tried when no valid stored license
        /// exists. ProductCategory is one of the values sent to the web service.
        /// </summary>
        internal static readonly string
            ProductCategory = "Dalsato_Vers_1",
            licenseProfile = "Dalsato_Vers_1 User License",
            validation_key = "<VALIDATION_KEY>",
            eval_license_code = "<EVALUATION_LICENSE_CODE>";

        internal static string current_license_code = "";

        internal static readonly string license_service_URL = "https://logiclicense.com/liceasy5p/LicenseService.asmx";

        /// <summary>
        /// Validity and permanence are set to true by CheckLicense and are never reset to false
        /// anywhere in this class.
        /// </summary>
        private static bool licenseIsValid = false;
        internal static bool IfLicenseIsValid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return licenseIsValid; }
        }
        private static bool licenseIsPermanent = false;
        internal static bool IfLicenseIsPermanent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return licenseIsPermanent; }
        }
        /// <summary>
        /// Holds the license object CheckLicense examined last. It is handed to Form_GetLicense and
        /// read by ShowLicenseInformation.
        /// </summary>
        internal static CryptoLicense userLicense = null;

        /// <summary>
        /// Refreshes the license state silently, without the license form, before the modal
        /// product-info form opens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ProductInformation()
        {
            // permitted for all products

            CheckLicense(ShowLicenseForm: false, EnforcePermanentLicenseCheck: false);
            Form_ProductInfo productinfo = new Form_ProductInfo(); productinfo.ShowDialog(); productinfo.BringToFront();
        }


        // permitted number of total threads that provide for file export functions, multithread calulations
        internal static int maxThreads = 3;
        // permitted number of table rows
        internal static int maxTableRows = 5000;
        /// <summary>
        /// While true, CheckUserThreads returns at once, so no per-instance slot is taken.
        /// </summary>
        internal static bool BypassThreadChecks = true;
        /// <summary>
        /// When true, a permanent license is rechecked online on roughly one CheckLicense call in
        /// 100.
        /// </summary>
        internal static bool IfRecheckLicenseValidityWithWebService = false;
        // "Max Thread" warning settings
        private static readonly int semaTimeOut = 0, maxSemaXceeded_waitInSecs = 10;
        // semaphore for table functions
        private static readonly string tableFuncSemaName = "SemaTableFuncJobs"; private static Semaphore tableFuncSema = null;
        // semaphore for user threads
        private static readonly string userThreadsSemaName = "SemaTableFunc"; private static Semaphore userThreadsSema = null;
        // semaphore for calculation nodes
        private static readonly string calcNodeSemaName = "SemaCalcNode"; private static Semaphore calcNodeSema = null;

        /// <summary>
        /// These are parallel arrays indexed alike: productTitles[k] selects
        /// permittedMaxThreads_q[k] and permittedMaxTableRows_q[k]. The last title is the one every
        /// limit check bypasses.
        /// </summary>
        private static readonly string[] productTitles = { "company_qr", "company_trial" };
        private static readonly int[] permittedMaxThreads_q = { 3, 1000 };
        private static readonly int[] permittedMaxTableRows_q = { 5000, 9000000 };


        // -------------------------USER LICENSING-----------------------------
        // -----------------------------------------------------------------------------
        // here we check license and if the license is OK the members are set
        // but we use a semaphore and jobs are counted such that Maxthreads is not exceeded
        // -----------------------------------------------------------------------------
        // -----------------------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckLicense(bool ShowLicenseForm = true, bool EnforcePermanentLicenseCheck = false)
        {
            // A valid license short-circuits unless a forced recheck is requested. A forced
            // recheck can refresh the limits but cannot clear an already accepted license.
            if (HelpCalcs.IfLicenseIsValid && !EnforcePermanentLicenseCheck) { return; }

            // Thread accounting runs only while no license has been accepted.
            if (!HelpCalcs.IfLicenseIsValid) { CheckUserThreads(); }

            CryptoLicense license1 = new CryptoLicense();
            license1.StorageMode = LicenseStorageMode.ToFile;
            userLicense = license1;
            // Load reads the license stored in a file. The validation key is assigned after
            // loading and before Status is read.
            if (license1.Load())
            {
                license1.ValidationKey = validation_key;
                // All conditions must hold: licensed status, a machine code that is valid for this
                // computer, at least one usage day left, and a listed product name. Because of the
                // && order, CheckProductName, which throws on an empty code, runs last.
                if (license1.Status == LicenseStatus.Licensed && license1.HasMachineCode && license1.IsMachineCodeValid() && license1.RemainingUsageDays > 0 && CheckProductName(license1))
                { // the license key is localled stored
                    // maxThreads, maxTableRows are applied here
                    applyPermissions(license1);
                    HelpCalcs.licenseIsValid = true;
                    // More than 400 remaining days counts as permanent: 401 days gives a permanent
                    // license, 400 does not.
                    if (license1.RemainingUsageDays > 400)
                    {
                        HelpCalcs.licenseIsPermanent = true;
                        if (IfRecheckLicenseValidityWithWebService)
                        {
                            Random rnd = new Random();
                            // Next(1, 101) returns 1 to 100, so the recheck fires about once in
                            // 100 calls and only if a ping succeeds. Its result and any error are
                            // discarded, so it never changes the local decision.
                            int rndNumber = rnd.Next(1, 101);
                            if (rndNumber == 33 && CheckIfInternetConnAvailable())
                            {
                                try { CheckLicenseValidity_WebService(); }
                                catch { }
                            }
                        }
                    }
                }
            }
            if (!HelpCalcs.IfLicenseIsValid)
            { // check the internal evaluation license
                // Falls back to the evaluation code. The file license object is disposed and
                // replaced, and userLicense is repointed so the forms see the evaluation license.
                license1.Dispose(); license1 = new CryptoLicense();
                license1.ValidationKey = validation_key; license1.LicenseCode = eval_license_code;
                userLicense = license1;
                if (license1.Status == LicenseStatus.Licensed && license1.RemainingUsageDays > 0)
                {
                    // A licensed evaluation code with an unlisted product name leaves
                    // licenseIsValid false and returns, after optionally showing the license form.
                    if (!CheckProductName(license1))
                    {
                        if (ShowLicenseForm)
                        {
                            Form_GetLicense GetLicenseForm = new Form_GetLicense(userLicense, HelpCalcs.licenseIsValid, HelpCalcs.licenseIsPermanent);
                            // Application.Run starts a message loop for the form and blocks this
                            // thread until the form closes.
                            Application.Run(GetLicenseForm); GetLicenseForm.BringToFront();
                        }
                        return;
                    }
                    else
                    {// evaluation license is OK
                        applyPermissions(license1);
                        HelpCalcs.licenseIsValid = true;
                    }
                }
                else
                {
                    // When the evaluation code is unlicensed or out of days, the form is the only
                    // outcome and licenseIsValid stays false.
                    if (ShowLicenseForm)
                    {
                        Form_GetLicense GetLicenseForm = new Form_GetLicense(userLicense, HelpCalcs.licenseIsValid, HelpCalcs.licenseIsPermanent);
                        Application.Run(GetLicenseForm); GetLicenseForm.BringToFront();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowLicenseInformation()
        {
            CheckLicense(ShowLicenseForm: false, EnforcePermanentLicenseCheck: false);
            // Full user details appear only for a valid permanent license. An evaluation license,
            // or a file license with 400 days or fewer left, leads to the license form instead.
            if (HelpCalcs.IfLicenseIsValid && HelpCalcs.licenseIsPermanent)
            {
                // permitted for all products
                Hashtable license_UserData = userLicense.ParseUserData("FullName:Organization:Email");
                // Indexing a Hashtable yields null for any key that ParseUserData did not produce,
                // and string concatenation turns that null into empty text.
                MessageBox.Show(
                    "User           : " + license_UserData["FullName"]
                    + "\r\nOrganization   : " + license_UserData["Organization"]
                    + "\r\nEmail          : " + license_UserData["Email"]
                    + "\r\nActivation ID  : " + license_UserData["Serial"]
                    + "\r\nPermitted Use: \r\n" + HelpCalcs.PermittedUse
                    );
                return;
            }
            else
            {
                Form_GetLicense GetLicenseForm = new Form_GetLicense(userLicense, HelpCalcs.licenseIsValid, HelpCalcs.licenseIsPermanent);
                GetLicenseForm.ShowDialog(); GetLicenseForm.BringToFront();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void applyPermissions(CryptoLicense d)
        {
            // This guard throws outside the try block, so its message is not prefixed with "Error
            // parsing license data:".
            if (d == null || d.LicenseCode == null || d.LicenseCode == "") { throw new Exception("Error in S_CryptoLicensing.applyPermissions: license code is empty."); }
            try
            {
                // A missing key makes ToString throw on null. That failure, like the not-found
                // case below, is rewrapped by the catch with the parsing-error prefix.
                Hashtable license_UserData = d.ParseUserData("productCategory:ProductName:Serial:Maxthreads:MaxTableRows:FullName:Organization:Email");
                string ProductName_cmp = license_UserData["ProductName"].ToString().Trim();
                bool IfProductName_found = false; int ffoundProduct = 0;
                // The match index drives the limits. For example, "company_qr" at index 0 gives 3
                // threads and 5000 rows, and "company_trial" at index 1 gives 1000 threads and
                // 9000000 rows.
                for (int k = 0; k < productTitles.Length; k++)
                {
                    if (ProductName_cmp == productTitles[k]) { IfProductName_found = true; ffoundProduct = k; break; }
                }
                if (!IfProductName_found)
                {
                    throw new Exception("The product name could not be found. ");
                }
                // Fields are assigned in sequence, so a failure in a later line leaves the earlier
                // fields already updated.
                HelpCalcs.ProductName = ProductName_cmp;
                HelpCalcs.transactionID = license_UserData["Serial"].ToString();
                HelpCalcs.maxThreads = permittedMaxThreads_q[ffoundProduct];
                HelpCalcs.maxTableRows = permittedMaxTableRows_q[ffoundProduct];
                HelpCalcs.user_Name = license_UserData["FullName"].ToString();
                HelpCalcs.user_Email = license_UserData["Email"].ToString();
                HelpCalcs.user_Organisation = license_UserData["Organization"].ToString();
            }
            catch (Exception e) { throw new Exception("Error parsing license data: " + e.Message); }
            return;
        }

        /// <summary>
        /// Performs the same product-name lookup as applyPermissions but changes no state. An empty
        /// code throws rather than returning false, and a missing ProductName key raises an
        /// unwrapped NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckProductName(CryptoLicense license)
        {
            if (license == null || license.LicenseCode == null || license.LicenseCode == "") { throw new Exception("Error in checking product title license: license code is empty."); }
            Hashtable license_UserData = license.ParseUserData("productCategory:ProductName:Serial:Maxthreads:MaxTableRows:FullName:Organization:Email");
            string ProductName_cmp = license_UserData["ProductName"].ToString().Trim();
            bool IfProductName_found = false;
            for (int k = 0; k < productTitles.Length; k++)
            {
                if (ProductName_cmp == productTitles[k]) { IfProductName_found = true; break; }
            }
            return IfProductName_found;
        }

        /// <summary>
        /// Returns the productCategory entry of the license data and rewraps any failure with its
        /// own message prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string getLicProductCategory(CryptoLicense d)
        {
            if (d == null || d.LicenseCode == null || d.LicenseCode == "") { throw new Exception("Error in getLicProductCategory: license code is empty."); }
            try
            {
                Hashtable license_UserData = d.ParseUserData("productCategory:ProductName:Serial:Maxthreads:MaxTableRows:FullName:Organization:Email");
                return license_UserData["productCategory"].ToString();
            }
            catch (Exception e) { throw new Exception("Error getting licence product category: " + e.Message); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckTableRowSize(MatrixTable tbl)
        {
            // The license check runs first so that ProductName and maxTableRows reflect the
            // license; this call may show the license form.
            CheckLicense(ShowLicenseForm: true, EnforcePermanentLicenseCheck: false);

            if (HelpCalcs.ProductName == productTitles[productTitles.Length - 1]) { return; }

            if (tbl == null || tbl.IsEmpty) { return; }

            // The comparison is strictly greater: with maxTableRows at 5000, a 5000-row table
            // passes and a 5001-row table is rejected.
            if (tbl.RowCount > maxTableRows)
            {
                string
                    mssg1 = "A table with more than the permitted max. number of rows of " + maxTableRows + " has been uploaded. ",
                    title1 = "Max. Rows Error", permitted1 = "Maximum permitted", current1 = "Current Product      : ";
                Form_MessageBox f_msg = new Form_MessageBox(mssg1, title1, current1, permitted1);
                // The dialog is modal, and a further five-second pause precedes the exception that
                // stops the upload in the caller.
                f_msg.ShowDialog(); f_msg.BringToFront(); Thread.Sleep(5000);
                throw new Exception("Table upload aborted!");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckIfInternetConnAvailable()
        {
            bool result = false;
            try
            {
                Ping myPing = new Ping();
                String host = "8.8.8.8"; byte[] buffer = new byte[32]; int timeout = 1000;
                PingOptions pingOptions = new PingOptions();
                // The call blocks for up to 1000 ms. A failed reply or any thrown exception leaves
                // result false.
                PingReply reply = myPing.Send(host, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.Success) { result = true; }
            }
            catch { }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckLicenseValidity_WebService()
        {
            bool result = false;
            // The query sends fields that applyPermissions fills, so the license is checked first
            // when it is not yet valid. When this is called from CheckLicense, licenseIsValid is
            // already true, so the two methods do not recurse.
            if (!HelpCalcs.licenseIsValid) { CheckLicense(ShowLicenseForm: false, EnforcePermanentLicenseCheck: false); }
            try
            {
                CryptoLicense license = new CryptoLicense();
                license.ValidationKey = HelpCalcs.validation_key;
                license.LicenseServiceURL = HelpCalcs.license_service_URL;
                string retval = "";

                string computerName = Environment.MachineName;
                string windowsUser = WindowsIdentity.GetCurrent().Name;
                string licenseProfile_q = HelpCalcs.licenseProfile;
                string productCategory_q = HelpCalcs.ProductCategory;
                string transactionID_q = HelpCalcs.transactionID;
                string user_Email_q = HelpCalcs.user_Email;
                string user_Name_q = HelpCalcs.user_Name;
                string user_Organisation_q = HelpCalcs.user_Organisation;

                // Eight values are encrypted with the license object and the ninth key gets an
                // empty string. Only the exact reply "Success" yields true, and any exception is
                // swallowed as false.
                retval = license.QueryWebService("LA5TKT 1",
                    new string[] { "QueryKey1", "QueryKey2", "QueryKey3", "QueryKey4", "QueryKey5", "QueryKey6", "QueryKey7", "QueryKey8", "QueryKey9" },
                    new string[] {
                    license.EncryptString(transactionID_q),
                    license.EncryptString(user_Name_q),
                    license.EncryptString(productCategory_q),
                    license.EncryptString(user_Email_q),
                    license.EncryptString(user_Organisation_q),
                    license.EncryptString(computerName), license.EncryptString(windowsUser),
                    license.EncryptString(license.GetLocalMachineCodeAsString()),
                    "" } // no adress given
            );
                if (retval == "Success") { result = true; }
            }
            catch { }
            return result;

        }



        /// <summary>
        /// Takes a slot of a named system semaphore, creating it with maxThreads slots if
        /// OpenExisting fails. The capacity is fixed by whichever caller creates it first, so a
        /// later change to maxThreads does not resize an existing semaphore.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Wait_SemaTableFunc(string FuncName)
        {
            if (HelpCalcs.ProductName == productTitles[productTitles.Length - 1]) { return; }
            try
            {
                try { tableFuncSema = Semaphore.OpenExisting(tableFuncSemaName); }
                catch { tableFuncSema = new Semaphore(maxThreads, maxThreads, tableFuncSemaName); }
                // With a zero-second timeout, WaitOne returns at once: true when it takes a slot,
                // false when all are in use. lockGranted is therefore true in the full case; for
                // example, with 3 slots the fourth concurrent caller gets the message.
                bool lockGranted = !tableFuncSema.WaitOne(TimeSpan.FromSeconds(semaTimeOut));
                if (lockGranted)
                { // Max Threads is executed here
                    MessageBox.Show("Maximum number of " + maxThreads + " threads has been reached. Restart calculation in 10 seconds.");
                    // On this path the caller receives no slot, so it must not call
                    // Release_SemaTableFunc.
                    Thread.Sleep(maxSemaXceeded_waitInSecs*1000); Thread.CurrentThread.Abort(); Thread.Sleep(5000);
                }
            }
            catch (Exception e) { throw new Exception("Error in Wait_SemaTableFunc: " + e.Message); }
        }

        /// <summary>
        /// Must pair with an earlier Wait_SemaTableFunc under the same ProductName; if the name
        /// changes between the two calls, the pair is unbalanced. A release before any wait (null
        /// field) or beyond capacity raises an exception that is rewrapped here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Release_SemaTableFunc(string FuncName)
        {
            if (HelpCalcs.ProductName == productTitles[productTitles.Length - 1]) { return; }
            try { tableFuncSema.Release(1); }
            catch (Exception e) { throw new Exception("Error in Release_SemaTableFunc: " + e.Message); }
        }

        /// <summary>
        /// Works like Wait_SemaTableFunc but uses a separate named semaphore, so calculation nodes
        /// and table functions are counted independently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Wait_SemaCalcNode()
        {
            if (HelpCalcs.ProductName == productTitles[productTitles.Length - 1]) { return; }
            try
            {
                try { calcNodeSema = Semaphore.OpenExisting(calcNodeSemaName); }
                catch { calcNodeSema = new Semaphore(maxThreads, maxThreads, calcNodeSemaName); }
                bool lockGranted = !calcNodeSema.WaitOne(TimeSpan.FromSeconds(semaTimeOut));
                if (lockGranted)
                { // Max Threads is executed here
                    MessageBox.Show("Maximum number of " + maxThreads + " threads has been reached. Restart calculation in 10 seconds.");
                    Thread.Sleep(maxSemaXceeded_waitInSecs*1000); Thread.CurrentThread.Abort(); Thread.Sleep(5000);
                }
            }
            catch (Exception e) { throw new Exception("Error in Wait_SemaCalcNode: " + e.Message); }
        }

        /// <summary>
        /// Must pair with an earlier Wait_SemaCalcNode; it releases through the static field that
        /// the last wait assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Release_SemaCalcNode()
        {
            if (HelpCalcs.ProductName == productTitles[productTitles.Length - 1]) { return; }
            try { calcNodeSema.Release(1); }
            catch (Exception e) { throw new Exception("Error in Release_SemaCalcNode: " + e.Message); }
        }

        /// <summary>
        /// Counts running instances against maxThreads through a third named semaphore. A slot is
        /// tested with a zero timeout and returned immediately, then a watcher thread takes a slot
        /// and holds it while the calling thread lives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CheckUserThreads()
        { // here if error occures bentween semaforens WaitOne opening and closing, we have a problem, because software hangs...

            if (BypassThreadChecks) { return; }

            if (HelpCalcs.ProductName == productTitles[productTitles.Length - 1]) { return; }
            try { userThreadsSema = Semaphore.OpenExisting(userThreadsSemaName); }
            catch { userThreadsSema = new Semaphore(maxThreads, maxThreads, userThreadsSemaName); }

            try
            {
                // A false WaitOne with zero timeout means every slot is held, for example by three
                // earlier instances when maxThreads is 3.
                bool lockGranted = !userThreadsSema.WaitOne(TimeSpan.FromSeconds(semaTimeOut));
                if (lockGranted)
                { // Max Threads is executed here
                    MessageBox.Show("Maximum number of " + maxThreads + " threads has been reached. Restart program in 10 seconds.");
                    Thread.Sleep(maxSemaXceeded_waitInSecs*1000); Thread.CurrentThread.Abort(); Thread.Sleep(10000); return;
                }
                else { userThreadsSema.Release(1); }
                // The caller's Thread object is passed to the watcher so the watcher can Join on
                // it.
                Thread ThisThrd = Thread.CurrentThread;
                Thread newThrd = new Thread(CheckUserThreadsWork);
                newThrd.Start(ThisThrd);
            }
            catch (Exception e) { throw new Exception("Error in CheckUserThreads: " + e.Message); }

        }
        // these functions should block the current thrd so that the semaphore still hold the counter for one more thread (current one)
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CheckUserThreadsWork(object rThrd)
        {
            // WaitOne has no timeout, so the watcher may wait until another holder releases a
            // slot. Join keeps the slot until the caller thread exits, and finally gives it back.
            Thread ThisThrd = (Thread)rThrd;
            try { userThreadsSema = Semaphore.OpenExisting(userThreadsSemaName); }
            catch { userThreadsSema = new Semaphore(maxThreads, maxThreads, userThreadsSemaName); }
            try { userThreadsSema.WaitOne(); ThisThrd.Join(); }
            catch (Exception e) { throw new Exception("Error in CheckUserThreads: " + e.Message); }
            finally { userThreadsSema.Release(1); }
        }

    }
}
