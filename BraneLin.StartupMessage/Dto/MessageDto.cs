/*
 * One entry of the downloaded JSON: the service filters on IsActive, Language and ShowAlways, then
 * copies the display fields.
 */
namespace BraneLin.StartupMessage.Dto;

internal class MessageDto
{
    public string? Id { get; set; }
    public bool IsActive { get; set; }
    public string? Language { get; set; }
    public bool ShowAlways { get; set; }
    public string? Title { get; set; }
    public string? MessageText { get; set; }
    public string? ActionText { get; set; }
    public string? ActionLink { get; set; }
}
