/*
 * A command that also pages rows and reads them into a ServerResultSet.
 */
namespace Weltador.Cloud.Scripting.Execution
{
    public interface ISelect : ICommand
    {
        int SkipRows { get; set; }

        int MaxRows { get; set; }

        ServerResultSet ExecuteReader();
    }
}
