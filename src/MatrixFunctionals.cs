using System.Security.Cryptography;
using LogicNP.CryptoLicensing;
namespace NorviMex {
}
