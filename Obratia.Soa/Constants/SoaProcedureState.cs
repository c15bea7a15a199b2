/*
 * Three states a procedure may be in: idle, running or being modified.
 */
namespace Obratia.Soa.Constants
{
	public enum SoaProcedureState {Idle, Running, BeingModified}
}
