/*
 * Row operation kinds; OP_UNKNOW (0) is the tracking tables' default.
 */
namespace sync_shared.Domain.Models.Attributes
{
    public enum OperationType
    {
        OP_UNKNOW,
        OP_ADD,
        OP_UPDATE,
        OP_DELETE
    }
}
