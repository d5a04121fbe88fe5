/*
 * Root object of the decoded JSON, holding the candidate messages in order.
 */
namespace BraneLin.StartupMessage.Dto;

internal class MessagesDto
{
    public List<MessageDto> Messages { get; set; } = null!;
}
