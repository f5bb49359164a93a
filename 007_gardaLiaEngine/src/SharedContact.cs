/*
 * Holds one shared contact's name, company, dial string and number type. The values are either
 * copied out of a native SstiSharedContact or left empty for code to fill through the setters.
 */
using System;
using WillowPM;

namespace gardaLia.Engine
{
	public class SharedContact
	{
		private string m_name;

		private string m_companyName;

		private string m_phoneNumberString;

		private PhoneNumberType m_phoneNumberType;

		public unsafe SharedContact(SstiSharedContact* pContact)
		{
			// The native record is read at fixed offsets. String fields sit at 0, 24 and 48, each
			// passed through Module1.ask to a string constructor, and the number type is a 32-bit
			// int at 72. The layout must match the native struct exactly.
			m_name = new string(Module1.ask((std.fq*)pContact));
			m_companyName = new string(Module1.ask((std.fq*)((nint)pContact + 24)));
			m_phoneNumberString = new string(Module1.ask((std.fq*)((nint)pContact + 48)));
			m_phoneNumberType = (PhoneNumberType)(*(int*)((nint)pContact + 72));
		}

		public SharedContact()
		{
			string empty = string.Empty;
			m_name = empty;
			empty = string.Empty;
			m_companyName = empty;
			empty = string.Empty;
			m_phoneNumberString = empty;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string CompanyName
		{
			get
			{
				return m_companyName;
			}
			set
			{
				m_companyName = value;
			}
		}

		public string DialString
		{
			get
			{
				return m_phoneNumberString;
			}
			set
			{
				m_phoneNumberString = value;
			}
		}

		public PhoneNumberType NumberType
		{
			get
			{
				return m_phoneNumberType;
			}
			set
			{
				m_phoneNumberType = value;
			}
		}
	}
}
