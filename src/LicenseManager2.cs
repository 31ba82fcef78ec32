using System.Data.OleDb;
using System.Data.SqlClient;
using LogicNP.CryptoLicensing;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace NorviMex
{
}
