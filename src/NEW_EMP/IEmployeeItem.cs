/*
 * Gives a dated item an employee identifier, exposed read-only as an unsigned integer.
 */
using KDC.DomainModel.Personal;

namespace NEW_EMP
{
	public interface IEmployeeItem :  IDateItem
	{
		uint EmployeeId { get; }
	}
}
