namespace DTM.Model
{
}
