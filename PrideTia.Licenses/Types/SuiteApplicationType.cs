/*
 * Applications of the suite known to the server; the numeric value appears in the application info
 * path.
 */
namespace PrideTia.Licenses.Types;

public enum SuiteApplicationType
{
    DallaLin = 1,

    OneTask = 2
}
