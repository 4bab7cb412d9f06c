/*
 * Lists eight access privileges stored as short, numbered implicitly 0 through 7.
 */
namespace NationalInstruments.VisaNS
{
	public enum AccessPrivilege : short
	{
		DataPrivileged,
		DataNonprivileged,
		ProgramPrivileged,
		ProgramNonprivileged,
		BlockPrivileged,
		BlockNonprivileged,
		D64Privileged,
		D64Nonprivileged
	}
}
