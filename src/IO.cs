namespace NorviMex
{
}
