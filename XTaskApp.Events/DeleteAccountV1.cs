/*
 * An empty payload class with no properties, so it carries no data.
 */
namespace XTaskApp.Events;
public class DeleteAccountV1
{

}
