/*
 * Copies a managed string into a zero-terminated ANSI buffer from Module1.@new, which stays alive
 * until Dispose, so native calls can take it as an sbyte pointer.
 */
using System;
using System.Runtime.InteropServices;
namespace MapSuiteMrSids
{
	internal class MyString:IDisposable
	{
		unsafe sbyte* pAStr;
		public unsafe MyString(string str)
		{
			pAStr = null;
			IntPtr HMem = IntPtr.Zero;
			try
			{
				sbyte* p,pStr,pCh;
				uint size;
				HMem = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(str);
				pStr = (sbyte*)HMem.ToPointer();
				p = pStr;
				while (*p!=0)
					p++;
				// The size counts the terminator as well, so "abc" gives 4 bytes.
				size = (uint)(p - pStr + 1);
				pCh = (sbyte*)Module1.@new(size);
				pAStr = pCh;
				Module1.strcpy_s(pCh, size, pStr);
			}
			finally
			{
				// The HGlobal copy is freed even when allocating or copying throws.
				System.Runtime.InteropServices.Marshal.FreeHGlobal(HMem);
			}
		}
		public unsafe sbyte* GetAnsiCharArray()
		{
			return pAStr;
		}
		private unsafe void ReleaseString()
		{
			Module1.delete(pAStr);
		}
		protected  virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
        if (disposing )
		{
				//释放资源
				Module1.delete(pAStr);
        }
		}
		public void Dispose()
		{
			 
        Dispose(true);
        GC.SuppressFinalize(this);
			
		}
	}
}
