namespace OPTIMA_EE.Service
{
}
