namespace Weltador.Cloud.AdminDb
{
}
