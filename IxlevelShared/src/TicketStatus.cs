/*
 * Ticket states, New (0, the default) then Created (1).
 */
namespace IxlevelShared
{
    public enum TicketStatus
    {
        New,
        Created
    }
}
