using LogicNP.CryptoLicensing;
namespace NorviMex
{
}
