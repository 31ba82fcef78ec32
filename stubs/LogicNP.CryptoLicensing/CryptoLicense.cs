// Stand-in for the licence library LogicNP.CryptoLicensing and its licence service, which no
// package registry serves. It lets the product's licence code run and always refuses: no
// licence it loads or is given ever has the status Licensed, and the licence service never
// answers "Success". It makes no key and no licence code.
using System;
using System.Collections;

namespace LogicNP.CryptoLicensing
{
    public enum LicenseStorageMode { None, ToFile, CurrentUserRegistry }

    public enum LicenseStatus { NotValidated, InValid, Licensed }

    public class CryptoLicense : IDisposable
    {
        public LicenseStorageMode StorageMode { get; set; }
        public string ValidationKey { get; set; }
        public string LicenseCode { get; set; }
        public string LicenseServiceURL { get; set; }

        /// <summary>Always refused: this stand-in validates no licence code.</summary>
        public LicenseStatus Status { get { return LicenseCode == null ? LicenseStatus.NotValidated : LicenseStatus.InValid; } }
        public bool HasMachineCode { get { return false; } }
        public bool IsMachineCodeValid() { return false; }
        public int RemainingUsageDays { get { return 0; } }

        /// <summary>No licence is ever stored, so there is nothing to load.</summary>
        public bool Load() { return false; }
        public void Save() { }
        public void Remove() { }
        public void Dispose() { }

        /// <summary>Splits "Key1:Key2:..." into a table of those keys; a refused licence holds no values.</summary>
        public Hashtable ParseUserData(string keys)
        {
            Hashtable data = new Hashtable();
            foreach (string key in keys.Split(':')) { data[key] = ""; }
            return data;
        }

        /// <summary>The licence service is not reachable from here: every query is refused.</summary>
        public string QueryWebService(string method, string[] names, string[] values)
        {
            if (names.Length != values.Length) { throw new ArgumentException("names and values differ in length"); }
            return "Refused: the licence service is not available.";
        }

        public string EncryptString(string value) { return value; }

        public string GetLocalMachineCodeAsString() { return Environment.MachineName; }
    }
}
