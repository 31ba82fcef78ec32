using System.Xml.Serialization;
using LogicNP.CryptoLicensing;
namespace NorviMex
{
}
