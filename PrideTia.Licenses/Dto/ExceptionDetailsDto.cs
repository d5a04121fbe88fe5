/*
 * Body of a 400 error reply, mapped to AccountManagementException when Message is set.
 */
namespace PrideTia.Licenses.Dto;

public class ExceptionDetailsDto
{
    public string Code { get; set; }

    public string Message { get; set; }
}
