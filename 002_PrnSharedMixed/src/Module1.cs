/*
 * Connects a mixed managed and native module to managed code. It declares the native entry points
 * the module calls: CRT memory and string routines, C++ exception and stream helpers, Win32 heap,
 * resource and device-enumeration calls, logging and dashboard hooks, and the IPFML
 * print-parameter functions. It wraps some of them in small managed helpers that read native
 * objects through their leading pointer field, allocate native nodes with overflow-checked sizes,
 * and pass CRT and Win32 error codes to aej. The remaining code runs module startup and shutdown:
 * Initialize increments the shared counter aaz before calling amq, and DomainUnload or Cleanup
 * decrement it and call amt once it reaches zero. A reference-counted lock object, held through
 * lockHandle and lockRefCount, must exist before _initatexit_m or _initatexit_app_domain allocate
 * their exit lists.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ATL;
using b;
using QUARORIO.Diagnostics;
using QUARORIO.PrnShared.Api;
using QUARORIO.PrnShared.Epson.SCS;
using msclr.interop.details;
using std;

namespace PrnShared.Mixed
{
	internal partial class Module1
	{
		/// <summary>
		/// Windows pointer-encoding pair: a value saved through EncodePointer, as the exit-list
		/// start is in _initatexit_m and _initatexit_app_domain, has to go back through
		/// DecodePointer before it can be dereferenced.
		/// </summary>
		[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = false)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[SecurityCritical]
		[SuppressUnmanagedCodeSecurity]
		public unsafe static extern void* DecodePointer(void* Ptr);

		[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.StdCall, SetLastError = false)]
		[SuppressUnmanagedCodeSecurity]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[SecurityCritical]
		public unsafe static extern void* EncodePointer(void* Ptr);

		/// <summary>
		/// Declarations marked with DllImport bind to native exports, while those marked
		/// MethodImplOptions.Unmanaged name native code compiled into this same image; both kinds
		/// take and return raw pointers.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern std.locale.id* LocaleIdConstruct(std.locale.id* p0, ulong p1);

		/// <summary>
		/// Each Construct function takes the storage to build in as its first argument and returns
		/// a pointer to the built object, so the caller allocates first, as GetUnmanagedLogger does
		/// with OperatorNew; the matching Destruct tears the object down without freeing its
		/// storage.
		/// </summary>
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void LogSinkDestruct(ILogSink* p0);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern ILogSink* LogSinkConstruct(ILogSink* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ModuleLogDestruct(ModuleLog* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ProcessLogDestruct(ProcessLog* p0);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void LogContextDestruct(ac* p0);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void DebugLogDestruct(DebugLog* p0);

		/// <summary>
		/// Builds a log context from a ModuleLog and a ProcessLog, so both of those should already
		/// be constructed when this runs.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern ac* LogContextConstruct(ac* p0, ModuleLog* p1, ProcessLog* p2);

		/// <summary>
		/// AllocateEntryNodes and AllocateObserverNodes call this when a requested size would
		/// overflow or OperatorNew returns null.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void ThrowBadAlloc();

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void RaiseLengthError(sbyte* p0);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern ProcessLog* ProcessLogConstruct(ProcessLog* p0);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern ModuleLog* ModuleLogConstruct(ModuleLog* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void RaiseRangeError(sbyte* p0);

		/// <summary>
		/// Both map an int error code to a narrow character string.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* MapSystemError(int p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* MapWindowsError(int p0);

		/// <summary>
		/// OperatorNew and OperatorDelete are the allocator pair used by GetUnmanagedLogger,
		/// CreateDestructableDispatcher, the node allocators and the node-freeing helpers; memory
		/// from one should be released through the other.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* OperatorNew(ulong p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int __CxxQueryExceptionSize();

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int __CxxDetectRethrow(void* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* memmove(void* p0, void* p1, ulong p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void DeleteArray(void* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void OperatorDelete(void* p0);

		/// <summary>
		/// _time64 and _wctime64 are reached through the Time64 and WideCTime64 wrappers.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern char* _wctime64(long* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern long _time64(long* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern int InitCriticalSection(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern CAtlComModule* ComModuleConstruct(CAtlComModule* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ComModuleDestruct(CAtlComModule* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ComModuleTerm(CAtlComModule* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

		/// <summary>
		/// Win32 heap API: HeapSize, HeapFree, HeapAlloc and HeapReAlloc take the heap handle
		/// first, for example the one GetProcessHeap returns, followed by a flags word.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern ulong HeapSize(void* p0, uint p1, void* p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern uint GetLastError();

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int HeapDestroy(void* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* GetProcessHeap();

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int HeapFree(void* p0, uint p1, void* p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void free(void* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* HeapAlloc(void* p0, uint p1, ulong p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* HeapReAlloc(void* p0, uint p1, void* p2, ulong p3);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void* calloc(ulong p0, ulong p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* _recalloc(void* p0, ulong p1, ulong p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int memmove_s(void* p0, ulong p1, void* p2, ulong p3);

		/// <summary>
		/// Both conversion functions follow the Win32 shape of code page, flags, source with its
		/// length, then destination with its capacity; MultiByteToWideChar returns the number of
		/// characters written.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

		/// <summary>
		/// FindResourceW, LoadResource, LockResource and SizeofResource form the Win32 resource
		/// lookup sequence; FindStringResourceImage performs the first step itself and passes the
		/// found handle to ahz.
		/// </summary>
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern HINSTANCE__* GetResourceInstanceAt(CAtlBaseModule* p0, int p1);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern HRSRC__* FindResourceExW(HINSTANCE__* p0, char* p1, char* p2, ushort p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int wmemcpy_s(char* p0, ulong p1, char* p2, ulong p3);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern HRSRC__* FindResourceW(HINSTANCE__* p0, char* p1, char* p2);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void* LoadResource(HINSTANCE__* p0, HRSRC__* p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* LockResource(void* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern uint SizeofResource(HINSTANCE__* p0, HRSRC__* p1);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern ulong wcsnlen(char* p0, ulong p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int memcpy_s(void* p0, ulong p1, void* p2, ulong p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void* AllocateBlock(ulong p0);

		/// <summary>
		/// Each dashboard call takes an EpDashboardUnmanaged first; the read functions also take a
		/// dg to fill and return a dg pointer, and DestroyWideString is the helper that releases a
		/// dg.
		/// </summary>
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static extern bool DashboardExecute(EpDashboardUnmanaged* p0, int p1, int p2, sbyte* p3);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern dg* DashboardReadString(EpDashboardUnmanaged* p0, dg* p1, int p2);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern dg* DashboardReadValue(EpDashboardUnmanaged* p0, dg* p1, int p2);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern dg* DashboardReadStatus(EpDashboardUnmanaged* p0, dg* p1);

		/// <summary>
		/// StreamGood, StreamFlags and StreamWidth read ios_base state, and the two-argument
		/// StreamWidth overload passes a new width.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static extern bool StreamGood(ios_base* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern int StreamFlags(ios_base* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern long StreamWidth(ios_base* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern long StreamWidth(ios_base* p0, long p1);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern UnmanagedLogger* UnmanagedLoggerConstruct(UnmanagedLogger* p0);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void StreamDestruct(ds* p0);

		/// <summary>
		/// Every Buffer function takes an ad as its first argument; the Get and Put families come
		/// in begin, current, end, bump and set forms, and IosBuffer returns the ad attached to an
		/// ae.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern ad* BufferConstruct(ad* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void BufferDestruct(ad* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern sbyte* BufferGetBegin(ad* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern sbyte* BufferGetCurrent(ad* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* BufferPutBegin(ad* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* BufferPutCurrent(ad* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* BufferGetEnd(ad* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void BufferGetBump(ad* p0, int p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void BufferSetGet(ad* p0, sbyte* p1, sbyte* p2, sbyte* p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* BufferPutEnd(ad* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void BufferPutBump(ad* p0, int p1);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void BufferSetPut(ad* p0, sbyte* p1, sbyte* p2);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void BufferSetPut(ad* p0, sbyte* p1, sbyte* p2, sbyte* p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte* BufferData(ad* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void IosDestruct(ae* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void IosSetState(ae* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern ad* IosBuffer(ae* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern ae* IosConstruct(ae* p0);

		/// <summary>
		/// Builds an output stream in af storage around an existing ad buffer plus an int argument,
		/// so the buffer should outlive the stream.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern af* OutputStreamConstruct(af* p0, ad* p1, int p2);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void OutputStreamDestruct(af* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern sbyte IosFill(ae* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern aa* IosTie(ae* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void StreamObjectDestruct(aa* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern aa* StreamObjectConstruct(aa* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern int BufferPutChar(ad* p0, sbyte p1);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern long BufferPutChars(ad* p0, sbyte* p1, long p2);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static extern bool IsUncaughtException();

		/// <summary>
		/// ExecutionContextUnmanaged objects are built by ExecutionContextConstruct from a void
		/// pointer, a wide string and an int; the other functions query, reset or destroy one.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static extern bool ExecutionContextIsCancelled(ExecutionContextUnmanaged* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ExecutionContextDestruct(ExecutionContextUnmanaged* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ExecutionContextReset(ExecutionContextUnmanaged* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void CancellableSetTimeout(CancellableContextBase* p0, uint p1);

		/// <summary>
		/// CancellableWaitForHandles takes a handle count and a handle array, while
		/// CancellableWaitForHandle takes one handle; both take a further uint and return a uint.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern uint CancellableWaitForHandles(CancellableContextBase* p0, uint p1, void** p2, uint p3);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern uint CancellableWaitForHandle(CancellableContextBase* p0, void* p1, uint p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void ContainerSwapAll(_Container_base0* p0, _Container_base0* p1);

		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern DestructableDispatcher* DestructableDispatcherConstruct(DestructableDispatcher* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void ObserverEntryDestruct(ei* p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern ExecutionContextUnmanaged* ExecutionContextConstruct(ExecutionContextUnmanaged* p0, void* p1, char* p2, int p3);

		/// <summary>
		/// CRT aligned pair: a block from _aligned_malloc must be released with _aligned_free, not
		/// free or OperatorDelete.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void _aligned_free(void* p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void* _aligned_malloc(ulong p0, ulong p1);

		/// <summary>
		/// Every IPFML function returns a short status and takes a byte pointer as its first
		/// argument; most of them also take a DEF_IPFML_MEDIAID pointer and write their results
		/// through the trailing pointers.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_OptimizeModeDefParam(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, uint p3, DEF_IPFML_QUALITY_RES* p4);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_OptimizeModeOption(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, uint* p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_ResolutionOption(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, DEF_IPFML_QUALITY_RES* p3, ushort* p4);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_SupportedResoParam(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, DEF_IPFML_QUALITY_RES* p3, DEF_IPFML_RESOLUTION* p4);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_SupportedResolution(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, short p3, short* p4);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_SupportedPrintQuality(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, short* p3);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_OptimizeMode(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, short p3, uint* p4, short* p5);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_FilterOptimizeMode(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, uint p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_MediaString(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, sbyte* p3, sbyte* p4, uint* p5);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_Size_SupportedRollWidthBorderless(byte* p0, ushort* p1, uint* p2);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_TableIndexData(byte* p0, short p1, ushort p2, DEF_IPFML_MEDIAID* p3, DEF_IPFML_QUALITY_RES* p4, byte* p5, uint* p6);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_TableED(byte* p0, short p1, ushort p2, DEF_IPFML_MEDIAID* p3, DEF_IPFML_QUALITY_RES* p4, byte* p5, uint* p6);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_TableResConv(byte* p0, short p1, ushort p2, DEF_IPFML_MEDIAID* p3, DEF_IPFML_QUALITY_RES* p4, byte* p5, uint* p6);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_TableOutputGamma(byte* p0, short p1, ushort p2, DEF_IPFML_MEDIAID* p3, DEF_IPFML_QUALITY_RES* p4, byte* p5, uint* p6);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_TableCSC(byte* p0, ushort p1, ushort p2, short p3, DEF_IPFML_MEDIAID* p4, DEF_IPFML_QUALITY_RES* p5, byte* p6, uint* p7);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_TableInputGamma(byte* p0, short p1, byte* p2, uint* p3);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_MediaMargin(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, uint* p3);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_MediaOption(byte* p0, short p1, DEF_IPFML_MEDIAID* p2, uint* p3);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_MediaID(byte* p0, short p1, short p2, DEF_IPFML_MEDIAID* p3);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_MediaCount(byte* p0, short p1, short* p2);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_Init(byte* p0);

		/// <summary>
		/// IPFML_Create fills caller buffers through byte and uint pointers, while IPFML_Init and
		/// IPFML_Terminate take only the byte pointer.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern short IPFML_Create(sbyte* p0, sbyte* p1, byte* p2, uint* p3, uint p4, byte* p5, uint* p6);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern short IPFML_Terminate(byte* p0);

		/// <summary>
		/// SetupDi device enumeration: SetupDiGetClassDevsW returns a device information set,
		/// SetupDiEnumDeviceInterfaces and SetupDiGetDeviceInterfaceDetailW query it, and
		/// SetupDiDestroyDeviceInfoList frees it afterwards.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern int SetupDiDestroyDeviceInfoList(void* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void* malloc(ulong p0);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern int SetupDiGetDeviceInterfaceDetailW(void* p0, _SP_DEVICE_INTERFACE_DATA* p1, _SP_DEVICE_INTERFACE_DETAIL_DATA_W* p2, uint p3, uint* p4, _SP_DEVINFO_DATA* p5);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern int SetupDiEnumDeviceInterfaces(void* p0, _SP_DEVINFO_DATA* p1, _GUID* p2, uint p3, _SP_DEVICE_INTERFACE_DATA* p4);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void* SetupDiGetClassDevsW(_GUID* p0, char* p1, HWND__* p2, uint p3);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void* _getFiberPtrId();

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void _amsg_exit(int p0);

		[SuppressUnmanagedCodeSecurity]
		[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
		internal unsafe static extern void __security_init_cookie();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern void Sleep(uint p0);

		/// <summary>
		/// Called from NativeExitCallback, and only while abc is set.
		/// </summary>
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void _cexit();

		[SuppressUnmanagedCodeSecurity]
		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

		[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal unsafe static extern void terminate();

		/// <summary>
		/// Passes true and 0 to ada; TidyWideString does the same with adf for the wide form.
		/// </summary>
		internal unsafe static void TidyNarrowString(z* o)
		{
			Module1.ada(o, true, 0UL);
		}

		internal unsafe static void TidyWideString(ab* o)
		{
			Module1.adf(o, true, 0UL);
		}

		/// <summary>
		/// Passes the source with 0 and ulong.MaxValue to adb and returns its result;
		/// AppendWideString follows the same pattern with act.
		/// </summary>
		internal unsafe static ab* AssignWideString(ab* o, ab* _Right)
		{
			return Module1.adb(o, _Right, 0UL, ulong.MaxValue);
		}

		internal unsafe static void OperatorDelete(void* A_0, void* A_1)
		{
		}

		/// <summary>
		/// Forwards to the CRT _time64, which returns the current time and also stores it through
		/// _Time when that pointer is not null.
		/// </summary>
		internal unsafe static long Time64(long* _Time)
		{
			return Module1._time64(_Time);
		}

		internal unsafe static ab* AppendWideString(ab* o, ab* _Right)
		{
			return Module1.act(o, _Right, 0UL, ulong.MaxValue);
		}

		/// <summary>
		/// The CRT _wctime64 returns text in a buffer the runtime owns, which a later call can
		/// overwrite, so callers should copy the characters before calling again.
		/// </summary>
		internal unsafe static char* WideCTime64(long* _Time)
		{
			return Module1._wctime64(_Time);
		}

		/// <summary>
		/// Hands the address of aft to _atexit_m as a managed function pointer.
		/// </summary>
		internal unsafe static void RegisterStaticDestructor()
		{
			Module1._atexit_m((delegate*<void>)(&Module1.aft));
		}

		internal unsafe static IAtlStringMgr* AsStringManager(CAtlStringMgr* o)
		{
			return (IAtlStringMgr*)o;
		}

		/// <summary>
		/// Calls agc without using its result and then sets nr.
		/// </summary>
		internal unsafe static void EnsureStringManager()
		{
			Module1.agc();
			Module1.nr = true;
		}

		internal unsafe static void DestroyNarrowString(dh* o)
		{
			Module1.agy((di*)o);
		}

		/// <summary>
		/// Reads the first eight bytes of the string object as its character pointer; GetWideChars
		/// and GetConstWideChars do the same for their wide forms, and none of them checks for
		/// null.
		/// </summary>
		internal unsafe static sbyte* GetNarrowChars(di* o)
		{
			return (sbyte*)(*(long*)o);
		}

		internal unsafe static void DestroyWideString(dg* o)
		{
			Module1.ahc((dj*)o);
		}

		internal unsafe static char* GetWideChars(dj* o)
		{
			return (char*)(*(long*)o);
		}

		internal unsafe static char* GetConstWideChars(dk* o)
		{
			return (char*)(*(long*)o);
		}

		/// <summary>
		/// ThrowMemoryError and ThrowBufferError pass the same code to aej.
		/// </summary>
		internal static void ThrowMemoryError()
		{
			Module1.aej(-2147024882);
		}

		internal static void ThrowBufferError()
		{
			Module1.aej(-2147024882);
		}

		/// <summary>
		/// CRT codes 0 and 80 pass straight through; 12 makes one call to aej; 22 and 34 make two
		/// calls; any other code makes three. Each later call runs only if the one before it
		/// returns, and the method returns nError unchanged.
		/// </summary>
		internal static int CheckCrtError(int nError)
		{
			switch (nError)
			{
			case 0:
			case 80:
				break;
			case 12:
				Module1.aej(-2147024882);
				break;
			case 22:
			case 34:
				Module1.aej(-2147024809);
				Module1.aej(-2147024882);
				break;
			default:
				Module1.aej(-2147467259);
				Module1.aej(-2147024809);
				Module1.aej(-2147024882);
				break;
			}
			return nError;
		}

		internal unsafe static ATLSTRINGRESOURCEIMAGE* FindStringResourceImage(HINSTANCE__* hInstance, uint id)
		{
			// Resource names here are integers: the id selects block (id >> 4) + 1, so ids 32 to
			// 47 all resolve to block 3, and the second argument is the fixed integer type 6.
			HRSRC__* resource = Module1.FindResourceW(hInstance, (char*)(ulong)(ushort)((id >> 4) + 1u), (char*)6L);
			// A missing block returns null rather than raising, so callers must check the result.
			if (resource == null)
			{
				return null;
			}
			// ahz receives the original id as well as the block handle.
			return Module1.ahz(hInstance, resource, id);
		}

		internal static void ThrowLastError()
		{
			uint lastError = Module1.GetLastError();
			uint value;
			// Values that are zero or have their top bit set when read as int go to aej unchanged.
			if ((int)lastError <= 0)
			{
				value = lastError;
			}
			else
			{
				// Otherwise only the low 16 bits are kept and a fixed high part is ORed in; for
				// example, a last error of 5 becomes 0x80070005.
				value = ((lastError & 65535u) | 2147942400u);
			}
			Module1.aej((int)value);
		}

		/// <summary>
		/// Frees the array whose address is stored in the first eight bytes of o through
		/// DeleteArray; the stored pointer itself is left as it was.
		/// </summary>
		internal unsafe static void FreeCharBuffer(dn* o)
		{
			Module1.DeleteArray((void*)(*(long*)o));
		}

		/// <summary>
		/// Fetches the string manager from agc and gives it to ahb to initialise o in place;
		/// returns o so the call can be chained.
		/// </summary>
		internal unsafe static dg* ConstructWideString(dg* o)
		{
			IAtlStringMgr* atlStringMgr = Module1.agc();
			Module1.ahb((dj*)o, atlStringMgr);
			return o;
		}

		/// <summary>
		/// Copies strSrc into o through aih and returns o.
		/// </summary>
		internal unsafe static dg* CopyWideString(dg* o, dg* strSrc)
		{
			Module1.aih((dj*)o, (dj*)strSrc);
			return o;
		}

		/// <summary>
		/// The four log wrappers pass a narrow, native message unchanged to the matching
		/// MixedLogger level: error, warning, message or detail.
		/// </summary>
		internal unsafe static void LogError(sbyte* message)
		{
			QUARORIO.PrnShared.Api.MixedLogger.ErrorLog(message);
		}

		internal unsafe static void LogWarning(sbyte* message)
		{
			QUARORIO.PrnShared.Api.MixedLogger.WarningLog(message);
		}

		internal unsafe static void LogMessage(sbyte* message)
		{
			QUARORIO.PrnShared.Api.MixedLogger.MessageLog(message);
		}

		internal unsafe static void LogDetail(sbyte* message)
		{
			QUARORIO.PrnShared.Api.MixedLogger.DetailLog(message);
		}

		/// <summary>
		/// Builds the logger on first use and caches it in uw; later calls return the cached
		/// pointer until ReleaseUnmanagedLogger clears it.
		/// </summary>
		internal unsafe static IUnmanagedLogger* GetUnmanagedLogger()
		{
			if (Module1.uw == null)
			{
				// 336 bytes must match the size UnmanagedLoggerConstruct expects to fill.
				UnmanagedLogger* ptr = (UnmanagedLogger*)Module1.OperatorNew(336UL);
				bool flag = false;
				UnmanagedLogger* result;
				try
				{
					// If OperatorNew returned null, null is cached and returned, so the next call
					// tries the allocation again.
					if (ptr != null)
					{
						result = Module1.UnmanagedLoggerConstruct(ptr);
						flag = true;
					}
					else
					{
						result = null;
						flag = true;
					}
				}
				finally
				{
					// flag stays false only if the constructor threw; in that case the raw block
					// is freed so it is not lost.
					if (!flag)
					{
						Module1.OperatorDelete(ptr);
					}
				}
				Module1.uw = (IUnmanagedLogger*)result;
			}
			return Module1.uw;
		}

		/// <summary>
		/// Frees the storage with OperatorDelete and clears uw, so the next GetUnmanagedLogger call
		/// builds a fresh instance.
		/// </summary>
		internal unsafe static void ReleaseUnmanagedLogger()
		{
			Module1.OperatorDelete(Module1.uw);
			Module1.uw = null;
		}

		/// <summary>
		/// Maps mode bits to a new bit set: bit 1 clear adds 4, bit 2 clear adds 2, bit 8 adds 8,
		/// bit 4 adds 16. For example, mode 0 gives 6, mode 3 gives 0, mode 1 gives 2, and mode 12
		/// gives 30.
		/// </summary>
		internal unsafe static int TranslateOpenMode(dt* o, int _Mode)
		{
			int num = 0;
			int num2;
			if ((_Mode & 1) != 0)
			{
				num2 = num;
			}
			else
			{
				num2 = 4;
			}
			num = num2;
			if ((_Mode & 2) == 0)
			{
				num |= 2;
			}
			if ((_Mode & 8) != 0)
			{
				num |= 8;
			}
			if ((_Mode & 4) != 0)
			{
				num |= 16;
			}
			return num;
		}

		/// <summary>
		/// Allocates 64 bytes and builds a DestructableDispatcher in them, using the same
		/// free-on-throw pattern as GetUnmanagedLogger. Each call allocates anew and overwrites yl,
		/// and yl becomes null if OperatorNew returned null.
		/// </summary>
		internal unsafe static void CreateDestructableDispatcher()
		{
			DestructableDispatcher* ptr = (DestructableDispatcher*)Module1.OperatorNew(64UL);
			bool flag = false;
			DestructableDispatcher* result;
			try
			{
				if (ptr != null)
				{
					result = Module1.DestructableDispatcherConstruct(ptr);
					flag = true;
				}
				else
				{
					result = null;
					flag = true;
				}
			}
			finally
			{
				if (!flag)
				{
					Module1.OperatorDelete(ptr);
				}
			}
			Module1.yl = (IDestructableDispatcher*)result;
		}

		/// <summary>
		/// Passes false and yw to ald to insert _Val and returns the iterator storage p that it
		/// supplied; InsertObserver does the same through ale.
		/// </summary>
		internal unsafe static ek* InsertObserverEntry(ej* o, ek* p, ei* _Val)
		{
			Module1.ald(o, p, false, _Val, Module1.yw);
			return p;
		}

		/// <summary>
		/// Iterators here are a single node pointer, so conversion copies the first eight bytes of
		/// o into p.
		/// </summary>
		internal unsafe static el* ConvertEntryIterator(ej* o, el* p)
		{
			*(long*)p = *(long*)o;
			return p;
		}

		/// <summary>
		/// The stored value starts 32 bytes into the node, and GetObserverValue uses the same
		/// offset for observer nodes.
		/// </summary>
		internal unsafe static ei* GetEntryValue(el* o)
		{
			return (ei*)(*(long*)o + 32L);
		}

		/// <summary>
		/// Two iterators are equal exactly when they hold the same node address.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool EntryIteratorsDiffer(ef* o, ef* _Right)
		{
			return *(long*)o != *(long*)_Right;
		}

		internal unsafe static em* InsertObserver(eh* o, em* p, IDestructableObserver** _Val)
		{
			Module1.ale((en*)o, p, false, _Val, Module1.yw);
			return p;
		}

		internal unsafe static ee* ConvertObserverIterator(en* o, ee* p)
		{
			*(long*)p = *(long*)o;
			return p;
		}

		internal unsafe static IDestructableObserver** GetObserverValue(ee* o)
		{
			return (IDestructableObserver**)(*(long*)o + 32L);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal unsafe static bool ObserverIteratorsDiffer(ee* o, ee* _Right)
		{
			return *(long*)o != *(long*)_Right;
		}

		/// <summary>
		/// Releases the node whose address is stored in the first eight bytes of o;
		/// FreeObserverNode does the same for observer nodes.
		/// </summary>
		internal unsafe static void FreeEntryNode(eo* o)
		{
			Module1.OperatorDelete((void*)(*(long*)o));
		}

		internal unsafe static void FreeObserverNode(ep* o)
		{
			Module1.OperatorDelete((void*)(*(long*)o));
		}

		/// <summary>
		/// Only the node address is stored, so the resulting iterator does not refer to its list.
		/// </summary>
		internal unsafe static fa* MakeObserverNodeIterator(fa* o, ex* _Pnode, ez* _Plist)
		{
			*(long*)o = (long)_Pnode;
			return o;
		}

		internal unsafe static ev* MakeEntryNodeIterator(ev* o, es* _Pnode, eu* _Plist)
		{
			*(long*)o = (long)_Pnode;
			return o;
		}

		/// <summary>
		/// Zero returns null without allocating. Any count above ulong.MaxValue / 56 is refused,
		/// because count * 56 would overflow 64 bits; that leaves ptr null and leads to
		/// ThrowBadAlloc.
		/// </summary>
		internal unsafe static es* AllocateEntryNodes(ulong _Count, es* __unnamed001)
		{
			void* ptr = null;
			if (_Count != 0UL)
			{
				if (_Count <= 329406144173384850UL)
				{
					ptr = Module1.OperatorNew(_Count * 56UL);
				}
				if (ptr == null)
				{
					Module1.ThrowBadAlloc();
					return null;
				}
			}
			return (es*)ptr;
		}

		/// <summary>
		/// Same scheme with 40-byte nodes: 461168601842738790 is ulong.MaxValue / 40 rounded down,
		/// so every count it accepts multiplies into a size that fits in 64 bits.
		/// </summary>
		internal unsafe static ex* AllocateObserverNodes(ulong _Count, ex* __unnamed001)
		{
			void* ptr = null;
			if (_Count != 0UL)
			{
				if (_Count <= 461168601842738790UL)
				{
					ptr = Module1.OperatorNew(_Count * 40UL);
				}
				if (ptr == null)
				{
					Module1.ThrowBadAlloc();
					return null;
				}
			}
			return (ex*)ptr;
		}

		/// <summary>
		/// Returns true while __native_dllmain_reason still holds its uint.MaxValue initial value,
		/// and otherwise true unless the stored reason is 0 or 1.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsOutsideLoaderLock()
		{
			bool flag = Module1.__native_dllmain_reason != uint.MaxValue;
			if (!flag)
			{
				return true;
			}
			bool num = Module1.__native_dllmain_reason != 1U && Module1.__native_dllmain_reason != 0U;
			return num;
		}

		/// <summary>
		/// Wraps both the exception that failed the load and the one raised during cleanup, so
		/// neither is lost.
		/// </summary>
		internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
		{
			throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
		}

		internal static void ThrowModuleLoadException(string errorMessage)
		{
			throw new ModuleLoadException(errorMessage);
		}

		internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
		{
			throw new ModuleLoadException(errorMessage, innerException);
		}

		/// <summary>
		/// Adds handler to the ModuleUninitializer list; RegisterUnloadEvents passes DomainUnload
		/// through here.
		/// </summary>
		internal static void RegisterModuleUninitializer(EventHandler handler)
		{
			ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
		}

		/// <summary>
		/// Returns 0 with no effect beyond the GC.KeepAlive call on a boxed constant.
		/// </summary>
		[SecuritySafeCritical]
		internal unsafe static int KeepAliveCallback(void* cookie)
		{
			GC.KeepAlive(2147483647);
			return 0;
		}

		[SecuritySafeCritical]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool NeedsInitialization()
		{
			int result;
			// Initialization is needed when aly holds and aav is not set, or when alz holds, aay
			// is not set and native startup is still uninitialized; NativeExitCallback clears aav
			// and aay, which can make this true again.
			if (Module1.aly() && !Module1.aav)
			{
				result = 1;
			}
			else
			{
				if (Module1.alz() && !Module1.aay && Module1.__native_startup_state == __enative_startup_state.__uninitialized)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			return (byte)result != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool GetInitializedFlag()
		{
			return Module1.aax;
		}

		/// <summary>
		/// The Reset methods each return one start-up flag or progress state to its initial value:
		/// 0, false or NotStarted.
		/// </summary>
		internal static void ResetDomainInitialized()
		{
			Module1.domainInitialized = 0;
		}

		internal static void ResetDomainUnloaded()
		{
			Module1.domainUnloaded = 0;
		}

		internal static void ResetIsDefaultDomain()
		{
			Module1.isDefaultDomain = false;
		}

		internal static void ResetVtablesState()
		{
			Module1.vtablesInitState = Progress.State.NotStarted;
		}

		internal static void ResetProcessState()
		{
			Module1.processInitState = Progress.State.NotStarted;
		}

		internal static void ResetAppDomainState()
		{
			Module1.appDomainInitState = Progress.State.NotStarted;
		}

		internal static void ResetNativeState()
		{
			Module1.nativeInitState = Progress.State.NotStarted;
		}

		/// <summary>
		/// Stores the failure text in the root before calling amc, so a load failure from that
		/// point reports this stage.
		/// </summary>
		[SecurityCritical]
		internal unsafe static void InitializeDefaultDomain(LanguageSupport* o)
		{
			Module1.GcRootAssign((fl*)o, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
			Module1.amc();
		}

		/// <summary>
		/// Records the stage message first, then subscribes DomainUnload through the module
		/// uninitializer.
		/// </summary>
		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static void RegisterUnloadEvents(LanguageSupport* o)
		{
			Module1.GcRootAssign((fl*)o, "The C++ module failed to load during registration for the unload events.\n");
			Module1.RegisterModuleUninitializer(new EventHandler(Module1.DomainUnload));
		}

		[SecurityCritical]
		internal static void RunAppExitCallbacks()
		{
			Module1._app_exit_callback();
		}

		/// <summary>
		/// Runs _exit_callback and clears aav; when abc is set it also runs _cexit, returns native
		/// startup to uninitialized and clears abc, then clears aay. Always returns 0.
		/// </summary>
		[SecurityCritical]
		internal unsafe static int NativeExitCallback(void* cookie)
		{
			Module1._exit_callback();
			Module1.aav = false;
			if (Module1.abc)
			{
				Module1._cexit();
				Module1.__native_startup_state = __enative_startup_state.__uninitialized;
				Module1.abc = false;
			}
			Module1.aay = false;
			return 0;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		internal static void DomainUnload(object source, EventArgs arguments)
		{
			// Interlocked.Exchange lets only the first caller after domain initialization go
			// through, so a repeated unload event runs the callbacks only once.
			if (Module1.domainInitialized != 0 && Interlocked.Exchange(ref Module1.domainUnloaded, 1) == 0)
			{
				// The decrement result is taken before the callbacks run; only the caller that
				// brings aaz to zero calls amt.
				bool flag = Interlocked.Decrement(ref Module1.aaz) == 0;
				Module1.RunAppExitCallbacks();
				if (flag)
				{
					Module1.amt();
				}
			}
		}

		/// <summary>
		/// Undoes the counter increment that Initialize made in the same way DomainUnload does, and
		/// turns any exception from that work into a ModuleLoadExceptionHandlerException carrying
		/// both failures.
		/// </summary>
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static void Cleanup(LanguageSupport* o, Exception innerException)
		{
			try
			{
				bool flag = Interlocked.Decrement(ref Module1.aaz) == 0;
				Module1.RunAppExitCallbacks();
				if (flag)
				{
					Module1.amt();
				}
			}
			catch (Exception nestedException)
			{
				Module1.ThrowNestedModuleLoadException(innerException, nestedException);
			}
			catch
			{
				Module1.ThrowNestedModuleLoadException(innerException, null);
			}
		}

		/// <summary>
		/// A LanguageSupport is used as a GC root: its first eight bytes hold a GCHandle, which is
		/// created here and freed by LanguageSupportDestruct.
		/// </summary>
		[SecurityCritical]
		internal unsafe static LanguageSupport* LanguageSupportConstruct(LanguageSupport* o)
		{
			Module1.GcRootConstruct((fl*)o);
			return o;
		}

		[SecurityCritical]
		internal unsafe static void LanguageSupportDestruct(LanguageSupport* o)
		{
			Module1.GcRootDestruct((fl*)o);
		}

		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static void Initialize(LanguageSupport* o)
		{
			bool flag = false;
			// The constrained region and the empty try with a work-filled finally keep the aaz
			// increment and the setting of flag together, because a finally block is not
			// interrupted by a thread abort.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				Module1.GcRootAssign((fl*)o, "The C++ module failed to load.\n");
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					Interlocked.Increment(ref Module1.aaz);
					flag = true;
				}
				// Later stages run inside amq; any stage that reassigns the root message changes
				// the text reported if a failure follows.
				Module1.amq(o);
			}
			catch (Exception innerException)
			{
				// Cleanup runs only if the counter was actually raised, keeping aaz balanced.
				if (flag)
				{
					Module1.Cleanup(o, innerException);
				}
				// The message is whatever text was last stored in the root, so it names the last
				// stage reached.
				Module1.ThrowModuleLoadException(Module1.GcRootGetString((fl*)o), innerException);
			}
			catch
			{
				if (flag)
				{
					Module1.Cleanup(o, null);
				}
				Module1.ThrowModuleLoadException(Module1.GcRootGetString((fl*)o), null);
			}
		}

		/// <summary>
		/// Allocates a normal GCHandle with a null target and stores its IntPtr in the first eight
		/// bytes of o.
		/// </summary>
		[SecuritySafeCritical]
		[DebuggerStepThrough]
		internal unsafe static fl* GcRootConstruct(fl* o)
		{
			IntPtr value = (IntPtr)GCHandle.Alloc(null);
			*(long*)o = (long)value.ToPointer();
			return o;
		}

		/// <summary>
		/// Frees the handle and zeroes the slot; calling any GcRoot method on o afterwards would
		/// use a zero handle.
		/// </summary>
		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static void GcRootDestruct(fl* o)
		{
			IntPtr intPtr = new IntPtr(*(long*)o);
			GCHandle handle = (GCHandle)intPtr;
			handle.Free();
			*(long*)o = 0L;
		}

		/// <summary>
		/// Replaces the handle target with t, so the managed string stays alive while the handle
		/// exists.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static fl* GcRootAssign(fl* o, string t)
		{
			IntPtr intPtr = new IntPtr(*(long*)o);
			GCHandle handle = (GCHandle)intPtr;
			handle.Target = t;
			return o;
		}

		/// <summary>
		/// Casts the target to string; a target that is not a string would throw
		/// InvalidCastException.
		/// </summary>
		[SecuritySafeCritical]
		internal unsafe static string GcRootGetString(fl* o)
		{
			IntPtr intPtr = new IntPtr(*(long*)o);
			GCHandle handle = (GCHandle)intPtr;
			return (string)handle.Target;
		}

		/// <summary>
		/// Returns the GCHandle for lockHandle boxed as a ValueType, or null when no handle is
		/// stored.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static ValueType GetLockHandle()
		{
			if (Module1.lockHandle != null)
			{
				IntPtr intPtr = new IntPtr(Module1.lockHandle);
				return (ValueType)GCHandle.FromIntPtr(intPtr);
			}
			return null;
		}

		/// <summary>
		/// Clears lockHandle before passing value to anh.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void SetLock(object value)
		{
			Module1.lockHandle = null;
			Module1.anh(value);
		}

		/// <summary>
		/// The lock counts as created exactly when ani returns a non-null object.
		/// </summary>
		[DebuggerStepThrough]
		[SecuritySafeCritical]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool IsLockCreated()
		{
			int result;
			if (Module1.ani() == null)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return (byte)result != 0;
		}

		/// <summary>
		/// The first reference creates the lock object and resets the count to 0 before
		/// incrementing, so the count starts at 1.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		internal static void AddLockRef()
		{
			if (!Module1.IsLockCreated())
			{
				Module1.SetLock(new object());
				Module1.lockRefCount = 0;
			}
			Module1.lockRefCount = Module1.lockRefCount + 1;
		}

		/// <summary>
		/// Reaching zero calls anj; a release without a matching add would drive the count negative
		/// instead.
		/// </summary>
		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void RemoveLockRef()
		{
			Module1.lockRefCount = Module1.lockRefCount + -1;
			if (Module1.lockRefCount == 0)
			{
				Module1.anj();
			}
		}

		/// <summary>
		/// Monitor.Enter throws ArgumentNullException if ani returns null, so callers unsure
		/// whether the lock exists use TryEnterLock.
		/// </summary>
		[DebuggerStepThrough]
		[SecurityCritical]
		internal static void EnterLock()
		{
			Monitor.Enter(Module1.ani());
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static void ExitLock()
		{
			Monitor.Exit(Module1.ani());
		}

		/// <summary>
		/// Enters only when the lock exists and reports whether it did; the caller must balance a
		/// true result with TryExitLock or ExitLock.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[DebuggerStepThrough]
		[SecurityCritical]
		internal static bool TryEnterLock()
		{
			bool result = false;
			if (Module1.IsLockCreated())
			{
				Module1.EnterLock();
				result = true;
			}
			return result;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool TryExitLock()
		{
			bool result = false;
			if (Module1.IsLockCreated())
			{
				Module1.ExitLock();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Adds a reference, creating the lock if needed, and reports whether the lock now exists.
		/// </summary>
		[SecurityCritical]
		[DebuggerStepThrough]
		[return: MarshalAs(UnmanagedType.U1)]
		internal static bool AcquireLockRef()
		{
			Module1.AddLockRef();
			return Module1.IsLockCreated();
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal static void ReleaseLockRef()
		{
			Module1.RemoveLockRef();
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static int _initatexit_m()
		{
			// Returns 1 only when the lock exists, which is also the only case in which the exit
			// list is allocated; otherwise it returns 0 and the exit-list fields stay unchanged.
			bool flag = true;
			int result = 0;
			if (Module1.AcquireLockRef() == flag)
			{
				// 256 bytes hold 32 eight-byte function pointers, which is why the capacity below
				// is set to 32.
				IntPtr intPtr = Marshal.AllocHGlobal(256);
				Module1.abk = (delegate*<void>*)Module1.EncodePointer(intPtr.ToPointer());
				// Begin and end start equal, which marks the list as empty.
				Module1.abl = Module1.abk;
				Module1.abj = 32UL;
				result = 1;
			}
			return result;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static int _initatexit_app_domain()
		{
			// Same set-up as _initatexit_m for the per-domain list, except that it returns 1 even
			// when the lock could not be acquired.
			bool flag = true;
			if (Module1.AcquireLockRef() == flag)
			{
				IntPtr intPtr = Marshal.AllocHGlobal(256);
				Module1.__onexitbegin_app_domain = (delegate*<void>*)Module1.EncodePointer(intPtr.ToPointer());
				Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
				Module1.__exit_list_size_app_domain = 32UL;
			}
			return 1;
		}

		[DebuggerStepThrough]
		internal static ModuleHandle GetThisModuleHandle()
		{
			return typeof(ThisModule).Module.ModuleHandle;
		}

		/// <summary>
		/// Treats the pointer's value as a metadata method token, resolves it in this module, and
		/// returns the function pointer for the resolved method.
		/// </summary>
		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
		{
			ModuleHandle moduleHandle = Module1.GetThisModuleHandle();
			IntPtr functionPointer = moduleHandle.ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
			return (delegate*<void*>)functionPointer.ToPointer();
		}

		/// <summary>
		/// FixedAddressValueType keeps each of these static fields at a fixed address, so native
		/// code can hold pointers to them.
		/// </summary>
		[FixedAddressValueType]
		internal static Progress.State vtablesInitState;

		[FixedAddressValueType]
		internal static bool isDefaultDomain;

		[FixedAddressValueType]
		internal static Progress.State nativeInitState;

		[FixedAddressValueType]
		internal static Progress.State processInitState;

		/// <summary>
		/// domainUnloaded and domainInitialized are ints so that DomainUnload can test and set them
		/// with Interlocked.
		/// </summary>
		[FixedAddressValueType]
		internal static int domainUnloaded;

		[FixedAddressValueType]
		internal static int domainInitialized;

		[FixedAddressValueType]
		internal static Progress.State appDomainInitState;

		/// <summary>
		/// Capacity, in entries, of the per-domain exit list; begin and end are stored in the same
		/// encoded form as __onexitbegin_app_domain.
		/// </summary>
		[FixedAddressValueType]
		internal static ulong __exit_list_size_app_domain;

		[FixedAddressValueType]
		internal unsafe static delegate*<void>* __onexitbegin_app_domain;

		[FixedAddressValueType]
		internal unsafe static delegate*<void>* __onexitend_app_domain;

		/// <summary>
		/// Number of outstanding AddLockRef calls; the lock object is dropped through anj when it
		/// returns to zero.
		/// </summary>
		[FixedAddressValueType]
		internal static int lockRefCount;

		/// <summary>
		/// Raw GCHandle value of the lock object, read back by GetLockHandle; null means no handle
		/// is stored.
		/// </summary>
		[FixedAddressValueType]
		internal unsafe static void* lockHandle;
	}
}
