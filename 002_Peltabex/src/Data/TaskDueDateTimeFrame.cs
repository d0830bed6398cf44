/*
 * Buckets a task's due date, from overdue through to the future.
 */
namespace Peltabex.Data
{
	public enum TaskDueDateTimeFrame
	{
		Overdue,
		Today,
		Tomorrow,
		ThisWeek,
		NextWeek,
		Future
	}
}
