/* Stand-in for the MP401 board driver (mp401.dll), written from src's calls (MP401.cs); built to libmp401.so.
 * Simulated device: boards 0..MP401_BOARDS-1 (default 1); 6 AD channels, each a pH electrode in a beaker of
 * MP401_SAMPLE_ML mL (default 20) HCl (MP401_ACID_M per channel, comma list, last value repeating; default 0.01)
 * fed by motor 0 (DA channel 0, code/204.75 mL/min over wall-clock time) with NaOH (MP401_BASE_M, default 0.1).
 * A 0->1 edge of output bit 1 (electrode lowered) starts fresh samples at 0 mL and re-reads this environment, so one
 * process can titrate different samples. The electrode mV is the inverse of CalibrationData's default calibration.
 * MP401_LOG=file appends one line per DO and DA call. */
#include <math.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MAXB 12
#define NAD 6
#define NDA 2
#define H0 1000

typedef struct { int channel, dout, da[NDA]; double ml, t0; } Board;
static Board boards[MAXB];
static int nboards = 1;
static double acid[NAD], sample_ml = 20, base_m = 0.1;
static const char *logfile;
static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static double envd(const char *name, double def) { const char *s = getenv(name); return s && *s ? atof(s) : def; }

static void init(void)
{
	const char *s = getenv("MP401_ACID_M");
	double a = 0.01;
	for (int i = 0; i < NAD; i++) {
		if (s && *s) { a = atof(s); s = strchr(s, ','); if (s) s++; }
		acid[i] = a;
	}
	nboards = (int)envd("MP401_BOARDS", 1);
	if (nboards > MAXB) nboards = MAXB;
	sample_ml = envd("MP401_SAMPLE_ML", 20);
	base_m = envd("MP401_BASE_M", 0.1);
	logfile = getenv("MP401_LOG");
}

static double now_min(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (ts.tv_sec + ts.tv_nsec * 1e-9) / 60.0;
}

/* Volume pumped since the sample started: the stored part plus motor 0's current rate times the time since. */
static double volume(Board *b, double t) { return b->ml + b->da[0] / 204.75 * (t - b->t0); }

/* 0 for the handle of an existing board, else -1. */
static int check(int h)
{
	pthread_once(&once, init);
	return h >= H0 && h < H0 + nboards ? 0 : -1;
}

/* Locks and returns the board of handle h, or NULL (unlocked) for a handle that is no board's. */
static Board *lock(int h)
{
	if (check(h)) return NULL;
	pthread_mutex_lock(&mu);
	return &boards[h - H0];
}

static void logline(const char *fmt, int x, int y)
{
	FILE *f;
	if (!logfile || !(f = fopen(logfile, "a"))) return;
	fprintf(f, fmt, x, y);
	fclose(f);
}

/* The boards present are read again at each open, so a later start can find none (MP401_BOARDS=0). */
int MP401_OpenDevice(int dev_num)
{
	pthread_once(&once, init);
	nboards = (int)envd("MP401_BOARDS", 1);
	if (nboards > MAXB) nboards = MAXB;
	return dev_num >= 0 && dev_num < nboards ? H0 + dev_num : -1;
}

int MP401_CloseDevice(int h) { return check(h); }

/* Fills the caller's buffer with the board's model string. */
int MP401_Info(int h, char *modle)
{
	if (check(h)) return -1;
	strcpy(modle, "MP401");
	return 0;
}

int MP401_ADSET(int h, int channel, int gain, int speed)
{
	(void)gain; (void)speed;
	Board *b = lock(h);
	if (!b) return -1;
	int ok = channel >= 0 && channel < NAD;
	if (ok) b->channel = channel;
	pthread_mutex_unlock(&mu);
	return ok ? 0 : -1;
}

int MP401_CAL(int h) { return check(h); }
int MP401_CALPOLL(int h) { return check(h); }
int MP401_ADDELAY(int h) { return check(h); }
int MP401_ADRUN(int h) { return check(h); }

/* ad[0] = 24-bit offset count (+-5 V) of the selected channel's electrode. */
int MP401_ADREAD(int h, int *ad)
{
	Board *b = lock(h);
	if (!b) return -1;
	double v = volume(b, now_min()), ca = acid[b->channel];
	pthread_mutex_unlock(&mu);
	/* Charge balance of HCl + NaOH: [H+] - Kw/[H+] = (Ca*Va - Cb*V)/(Va + V). */
	double d = (ca * sample_ml - base_m * v) / (sample_ml + v);
	double ph = -log10((d + sqrt(d * d + 4e-14)) / 2);
	/* Inverse of CalibrationData.GetPH with its default buffers: two lines meeting at pH 7 / -14.6 mV. */
	double s0 = (7 - 4.01) / (-14.6 - 1169), s1 = (10 - 7) / (-1108 - -14.6);
	double mv = ph <= 7 ? (ph - (7 - s0 * -14.6)) / s0 : (ph - (10 - s1 * -1108)) / s1;
	double c = floor(8388608 + mv * 8388608 / 5000 + 0.5);
	ad[0] = c < 0 ? 0 : c > 16777215 ? 16777215 : (int)c;
	return 0;
}

/* No input lines are wired to the simulated board. */
int MP401_DI(int h) { return check(h); }

int MP401_DO(int h, int dodata)
{
	Board *b = lock(h);
	if (!b) return -1;
	if (!(b->dout & 2) && (dodata & 2)) { init(); b->ml = 0; b->t0 = now_min(); }
	b->dout = dodata;
	logline("DO %d\n", dodata, 0);
	pthread_mutex_unlock(&mu);
	return 0;
}

int MP401_DA(int h, int channel, int dadata)
{
	Board *b = lock(h);
	if (!b) return -1;
	int ok = channel >= 0 && channel < NDA;
	if (ok) {
		if (channel == 0) { double t = now_min(); b->ml = volume(b, t); b->t0 = t; }
		b->da[channel] = dadata;
		logline("DA %d %d\n", channel, dadata);
	}
	pthread_mutex_unlock(&mu);
	return ok ? 0 : -1;
}
