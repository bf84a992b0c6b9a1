/*
 * Type filter: with no entity type set it accepts anything; otherwise it accepts the same type or
 * a subclass, ignoring the template name.
 */
using System;

namespace AssemblyCSharp
{
	public class IdentityType
	{
		public Type m_kEntityType;

		public string m_sEntityTemplate = string.Empty;

		public bool BeEligible(IdentityType kIdentityType)
		{
			bool result = true;
			if (m_kEntityType != null)
			{
				bool flag = kIdentityType.m_kEntityType.IsSubclassOf(m_kEntityType) || kIdentityType.m_kEntityType.Equals(m_kEntityType);
				result = result && flag;
			}
			return result;
		}
	}
}
