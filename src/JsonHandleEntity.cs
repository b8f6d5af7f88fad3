namespace CommonUnit
{
}
