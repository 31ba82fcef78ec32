using System.Runtime;
using System.Security.Cryptography;

namespace NorviMex
{
}
