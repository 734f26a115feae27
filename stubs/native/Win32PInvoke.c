/* Stand-in for Win32PInvoke.dll, a Windows GDI helper, written from src's calls (sampleRunForm.cs); built to
 * libWin32PInvoke.so. Mono's Graphics has no GDI device context to draw on, so the calls succeed and draw nothing;
 * SetROP2 keeps the mix mode and returns the previous one (GDI's R2_* numbers), 0 for an unknown name. */
#include <string.h>

static const char *modes[] = { "R2_BLACK", "R2_NOTMERGEPEN", "R2_MASKNOTPEN", "R2_NOTCOPYPEN", "R2_MASKPENNOT",
	"R2_NOT", "R2_XORPEN", "R2_NOTMASKPEN", "R2_MASKPEN", "R2_NOTXORPEN", "R2_NOP", "R2_MERGENOTPEN", "R2_COPYPEN",
	"R2_MERGEPENNOT", "R2_MERGEPEN", "R2_WHITE" };
static int mode = 13; /* R2_COPYPEN */

int SetROP2_Win32PInvoke(void *hdc, const char *fnDrawMode)
{
	(void)hdc;
	for (int i = 0; i < 16; i++)
		if (fnDrawMode && !strcmp(fnDrawMode, modes[i])) { int old = mode; mode = i + 1; return old; }
	return 0;
}

int MoveToEx_Win32PInvoke(void *hdc, int x, int y, const char *penColor, const char *penStyle, int penWidth)
{
	(void)hdc; (void)x; (void)y; (void)penColor; (void)penStyle; (void)penWidth;
	return 1;
}

int LineTo_Win32PInvoke(void *hdc, int nXEnd, int nYEnd, const char *penColor, const char *penStyle, int penWidth)
{
	(void)hdc; (void)nXEnd; (void)nYEnd; (void)penColor; (void)penStyle; (void)penWidth;
	return 1;
}
