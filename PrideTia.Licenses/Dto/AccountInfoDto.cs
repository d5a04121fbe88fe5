/*
 * Server reply identifying the signed-in account by id and email address.
 */
namespace PrideTia.Licenses.Dto;

public class AccountInfoDto
{
    public Guid AccountId { get; set; }

    public string UserEMail { get; set; }
}
