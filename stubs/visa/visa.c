/*
 * Stand-in for the NI-VISA driver library (Visa64.Dll / Visa32.Dll), which can't be had here.
 *
 * A small VISA implementation for NationalInstruments.VisaNS: it exports the vi* functions the
 * library's sessions reach, with the C signatures of the VisaDll declarations (handles are
 * pointer-sized, numeric attributes are passed as 8 bytes).  It does real I/O where this machine
 * has it: TCPIP::host::port::SOCKET over TCP and ASRL<path or number>::INSTR over a serial device
 * (a pseudo-terminal works).  GPIB, USB, VXI, PXI, FireWire and TCPIP INSTR resources have no
 * hardware here: they get a plain memory-backed device (written messages are read back and set the
 * status byte's message-available bit, register space for in/out/move and shared-memory blocks,
 * control transfers kept by request, trigger and REN calls accepted, word-serial queries answered
 * with the last command; a GPIB INTFC keeps its controller-in-charge, ATN and address states, a VXI
 * BACKPLANE its trigger mappings and SYSFAIL state).
 * Built by Bootloader.csproj with gcc; Mono finds it through the dllmap in App.config.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

typedef int32_t ViStatus;
typedef uintptr_t ViObject;
typedef ViStatus (*ViHndlr)(ViObject vi, int32_t eventType, ViObject context, void *userHandle);

#define VI_SUCCESS 0
#define VI_SUCCESS_EVENT_EN 0x3FFF0002
#define VI_SUCCESS_EVENT_DIS 0x3FFF0003
#define VI_SUCCESS_QUEUE_EMPTY 0x3FFF0004
#define VI_SUCCESS_TERM_CHAR 0x3FFF0005
#define VI_SUCCESS_MAX_CNT 0x3FFF0006
#define VI_SUCCESS_NESTED_SHARED 0x3FFF0099
#define VI_SUCCESS_NESTED_EXCLUSIVE 0x3FFF009A
#define VI_WARN_UNKNOWN_STATUS 0x3FFF0085
#define E(x) ((ViStatus)(0xBFFF0000u | (x)))
#define VI_ERROR_SYSTEM_ERROR E(0x00)
#define VI_ERROR_INV_OBJECT E(0x0E)
#define VI_ERROR_RSRC_LOCKED E(0x0F)
#define VI_ERROR_RSRC_NFOUND E(0x11)
#define VI_ERROR_INV_RSRC_NAME E(0x12)
#define VI_ERROR_TMO E(0x15)
#define VI_ERROR_INV_JOB_ID E(0x1C)
#define VI_ERROR_NSUP_ATTR E(0x1D)
#define VI_ERROR_NSUP_ATTR_STATE E(0x1E)
#define VI_ERROR_ATTR_READONLY E(0x1F)
#define VI_ERROR_INV_LOCK_TYPE E(0x20)
#define VI_ERROR_INV_ACCESS_KEY E(0x21)
#define VI_ERROR_INV_MECH E(0x27)
#define VI_ERROR_HNDLR_NINSTALLED E(0x28)
#define VI_ERROR_INV_HNDLR_REF E(0x29)
#define VI_ERROR_NENABLED E(0x2F)
#define VI_ERROR_ABORT E(0x30)
#define VI_ERROR_ALLOC E(0x3C)
#define VI_ERROR_INV_MASK E(0x3D)
#define VI_ERROR_IO E(0x3E)
#define VI_ERROR_INV_FMT E(0x3F)
#define VI_ERROR_INV_SPACE E(0x4E)
#define VI_ERROR_INV_OFFSET E(0x51)
#define VI_ERROR_NSUP_OPER E(0x67)
#define VI_ERROR_NSUP_VAR_WIDTH E(0x55)
#define VI_ERROR_INV_WIDTH E(0x52)
#define VI_ERROR_TRIG_NMAPPED E(0x6E)
#define VI_ERROR_INV_SIZE E(0x7B)
#define VI_ERROR_INV_MODE E(0x91)
#define VI_ERROR_SESN_NLOCKED E(0x9C)
#define VI_ERROR_INV_LINE E(0xA0)
#define VI_ERROR_FILE_ACCESS E(0xA1)
#define VI_ERROR_FILE_IO E(0xA2)
#define VI_ERROR_CONN_LOST E(0xA6)

/* Attributes (the values of AttributeType) and event types (the values of EventType). */
#define A_RSRC_CLASS ((int32_t)0xBFFF0001)
#define A_RSRC_NAME ((int32_t)0xBFFF0002)
#define A_RSRC_LOCK_STATE 0x3FFF0004
#define A_MAX_QUEUE_LENGTH 0x3FFF0005
#define A_TERMCHAR 0x3FFF0018
#define A_TMO_VALUE 0x3FFF001A
#define A_ASRL_BAUD 0x3FFF0021
#define A_ASRL_DATA_BITS 0x3FFF0022
#define A_ASRL_PARITY 0x3FFF0023
#define A_ASRL_STOP_BITS 0x3FFF0024
#define A_ASRL_FLOW_CNTRL 0x3FFF0025
#define A_WR_BUF_OPER_MODE 0x3FFF002D
#define A_TERMCHAR_EN 0x3FFF0038
#define A_GPIB_ATN_STATE 0x3FFF0057
#define A_GPIB_ADDR_STATE 0x3FFF005C
#define A_GPIB_CIC_STATE 0x3FFF005E
#define A_VXI_TRIG_STATUS 0x3FFF008D
#define A_VXI_VME_SYSFAIL_STATE 0x3FFF0094
#define A_ASRL_AVAIL_NUM 0x3FFF00AC
#define A_ASRL_END_IN 0x3FFF00B3
#define A_MANF_NAME ((int32_t)0xBFFF0072)
#define A_MODEL_NAME ((int32_t)0xBFFF0077)
#define A_INTF_INST_NAME ((int32_t)0xBFFF00E9)
#define A_RSRC_SPEC_VERSION 0x3FFF0170
#define A_INTF_TYPE 0x3FFF0171
#define A_GPIB_PRIMARY_ADDR 0x3FFF0172
#define A_GPIB_SECONDARY_ADDR 0x3FFF0173
#define A_RSRC_MANF_NAME ((int32_t)0xBFFF0174)
#define A_INTF_NUM 0x3FFF0176
#define A_GPIB_REN_STATE 0x3FFF0181
#define A_TCPIP_ADDR ((int32_t)0xBFFF0195)
#define A_TCPIP_HOSTNAME ((int32_t)0xBFFF0196)
#define A_TCPIP_PORT 0x3FFF0197
#define A_MANF_ID 0x3FFF00D9
#define A_MODEL_CODE 0x3FFF00DF
#define A_VXI_LA 0x3FFF00D5
#define A_USB_SERIAL_NUM ((int32_t)0xBFFF01A0)
#define A_JOB_ID 0x3FFF4006
#define A_EVENT_TYPE 0x3FFF4010
#define A_STATUS 0x3FFF4025
#define A_RET_COUNT 0x3FFF4026
#define A_BUFFER 0x3FFF4027
#define A_OPER_NAME ((int32_t)0xBFFF4042)
#define EV_IO_COMPLETION 0x3FFF2009
#define EV_ASRL_TERMCHAR 0x3FFF2024
#define EV_ASRL_CHAR 0x3FFF2035
#define EV_ALL_ENABLED 0x3FFF7FFF
#define VI_QUEUE 1
#define VI_HNDLR 2
#define INTF_GPIB 1
#define INTF_VXI 2
#define INTF_GPIB_VXI 3
#define INTF_ASRL 4
#define INTF_PXI 5
#define INTF_TCPIP 6
#define INTF_USB 7
#define INTF_FIREWIRE 9

#define NATTR 64
#define NEVENTS 16
#define NHANDLERS 16
#define MEM_SIZE 0x10000
#define NSPACES 17
#define NALLOCS 64
#define TRIGGER_LINE(line) ((line) >= 0 && (line) < 32 && (0x180003FFu >> (line) & 1))  /* TTL0-7, ECL0-1, panel in/out */

enum kind { K_FREE, K_RM, K_SESSION, K_EVENT };

typedef struct attr { int32_t id; uint64_t value; char *text; } attr;

typedef struct object {
	enum kind kind;
	attr attrs[NATTR];
	int nattrs;
} object;

typedef struct event {
	object obj;
	int32_t type;
	struct event *next;
} event;

typedef struct device {
	char name[256];
	unsigned char *mem[NSPACES];
	unsigned char control[256][256];
	int control_len[256];
	uint32_t trig_map[32];              /* the destination lines mapped from each source line */
	int32_t command;                    /* the last word-serial command */
	uint32_t alloc_at[NALLOCS], alloc_size[NALLOCS];
	struct session *exclusive;
	int shared;
	char key[256];
	struct device *next;
} device;

typedef struct job {
	int32_t id;
	struct session *s;
	unsigned char *buf;
	int32_t count;
	int read;
	volatile int abort;
	struct job *next;
} job;

typedef struct session {
	object obj;
	ViObject handle;
	device *dev;
	int intf, fd, socket, eof;
	volatile int closing;
	pthread_t reader;
	pthread_mutex_t mu;
	pthread_cond_t cv;
	unsigned char *in;
	size_t inlen, incap;
	unsigned char *rbuf, wbuf[4096];
	size_t rlen, rpos, wlen;
	int rend;
	struct { int32_t type; int mech; } enabled[NEVENTS];
	struct { int32_t type; ViHndlr fn; void *user; } handlers[NHANDLERS];
	event *queue;
	job *jobs;
	int exclusive, shared;
} session;

static pthread_mutex_t g_mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t g_cv = PTHREAD_COND_INITIALIZER;
static object **g_objects;
static size_t g_nobjects;
static device *g_devices;
static int32_t g_next_job = 1;

/* ---- objects, handles and attributes ---- */

static ViObject add_object(object *o)
{
	pthread_mutex_lock(&g_mu);
	size_t i;
	for (i = 0; i < g_nobjects && g_objects[i]; i++)
		;
	if (i == g_nobjects) {
		g_nobjects = g_nobjects ? g_nobjects * 2 : 64;
		g_objects = realloc(g_objects, g_nobjects * sizeof *g_objects);
		memset(g_objects + i, 0, (g_nobjects - i) * sizeof *g_objects);
	}
	g_objects[i] = o;
	pthread_mutex_unlock(&g_mu);
	return (ViObject)(i + 1) << 4;
}

static object *get_object(ViObject h, enum kind kind)
{
	size_t i = (size_t)(h >> 4) - 1;
	object *o = NULL;
	pthread_mutex_lock(&g_mu);
	if ((h & 15) == 0 && i < g_nobjects && g_objects[i] && (kind == K_FREE || g_objects[i]->kind == kind))
		o = g_objects[i];
	pthread_mutex_unlock(&g_mu);
	return o;
}

static void remove_object(ViObject h)
{
	pthread_mutex_lock(&g_mu);
	g_objects[(h >> 4) - 1] = NULL;
	pthread_mutex_unlock(&g_mu);
}

static attr *find_attr(object *o, int32_t id)
{
	for (int i = 0; i < o->nattrs; i++)
		if (o->attrs[i].id == id)
			return &o->attrs[i];
	return NULL;
}

static void set_attr(object *o, int32_t id, uint64_t value, const char *text)
{
	attr *a = find_attr(o, id);
	if (!a && o->nattrs < NATTR) {
		a = &o->attrs[o->nattrs++];
		a->id = id;
		a->text = NULL;
	}
	if (!a)
		return;
	a->value = value;
	if (text) {
		free(a->text);
		a->text = strdup(text);
	}
}

static void free_attrs(object *o)
{
	for (int i = 0; i < o->nattrs; i++)
		free(o->attrs[i].text);
}

static int is_string_attr(int32_t id) { return id < 0; }

static const int32_t read_only[] = { A_RSRC_CLASS, A_RSRC_NAME, A_RSRC_LOCK_STATE, A_RSRC_SPEC_VERSION, A_INTF_TYPE,
	A_INTF_NUM, A_RSRC_MANF_NAME, A_INTF_INST_NAME, A_TCPIP_ADDR, A_TCPIP_HOSTNAME, A_TCPIP_PORT, A_MANF_ID,
	A_MODEL_CODE, A_MANF_NAME, A_MODEL_NAME, A_USB_SERIAL_NUM, A_GPIB_PRIMARY_ADDR, A_GPIB_SECONDARY_ADDR,
	A_VXI_LA, A_GPIB_REN_STATE, A_ASRL_AVAIL_NUM, A_GPIB_ATN_STATE, A_GPIB_ADDR_STATE, A_GPIB_CIC_STATE, A_VXI_TRIG_STATUS,
	A_VXI_VME_SYSFAIL_STATE };

/* ---- resource names ---- */

typedef struct rsrc {
	int intf, board;
	char cls[16], canonical[256], host[128], path[128], serial[64];
	long a, b;
} rsrc;

static int prefix(const char **p, const char *word)
{
	size_t n = strlen(word);
	if (strncasecmp(*p, word, n))
		return 0;
	*p += n;
	return 1;
}

static int next_field(const char **p, char *out, size_t size)
{
	const char *end = strstr(*p, "::");
	size_t n = end ? (size_t)(end - *p) : strlen(*p);
	if (n == 0 || n >= size)
		return 0;
	memcpy(out, *p, n);
	out[n] = 0;
	*p += n + (end ? 2 : 0);
	return 1;
}

static ViStatus parse_rsrc(const char *name, rsrc *r)
{
	const char *p = name;
	char f1[128] = "", f2[128] = "", f3[128] = "", f4[128] = "";
	memset(r, 0, sizeof *r);
	strcpy(r->cls, "INSTR");
	if (prefix(&p, "TCPIP")) r->intf = INTF_TCPIP;
	else if (prefix(&p, "ASRL")) r->intf = INTF_ASRL;
	else if (prefix(&p, "GPIB-VXI")) r->intf = INTF_GPIB_VXI;
	else if (prefix(&p, "GPIB")) r->intf = INTF_GPIB;
	else if (prefix(&p, "VXI")) r->intf = INTF_VXI;
	else if (prefix(&p, "PXI")) r->intf = INTF_PXI;
	else if (prefix(&p, "USB")) r->intf = INTF_USB;
	else if (prefix(&p, "FIREWIRE")) r->intf = INTF_FIREWIRE;
	else return VI_ERROR_INV_RSRC_NAME;
	if (r->intf == INTF_ASRL && *p == '/') {
		next_field(&p, r->path, sizeof r->path);
	} else {
		r->board = (int)strtol(p, (char **)&p, 10);
		if (*p && !prefix(&p, "::"))
			return VI_ERROR_INV_RSRC_NAME;
		if (r->intf == INTF_ASRL)
			snprintf(r->path, sizeof r->path, "/dev/ttyS%d", r->board > 0 ? r->board - 1 : 0);
	}
	int n = 0;
	char *fields[] = { f1, f2, f3, f4 };
	while (*p && n < 4 && next_field(&p, fields[n], sizeof f1))
		n++;
	if (*p)
		return VI_ERROR_INV_RSRC_NAME;
	if (n > 0 && (!strcasecmp(fields[n - 1], "INSTR") || !strcasecmp(fields[n - 1], "SOCKET") || !strcasecmp(fields[n - 1], "INTFC")
		|| !strcasecmp(fields[n - 1], "RAW") || !strcasecmp(fields[n - 1], "MEMACC") || !strcasecmp(fields[n - 1], "BACKPLANE"))) {
		for (char *c = fields[--n]; *c; c++)
			*c = (char)toupper((unsigned char)*c);
		strcpy(r->cls, fields[n]);
	}
	switch (r->intf) {
	case INTF_TCPIP:
		if (n < 1) return VI_ERROR_INV_RSRC_NAME;
		strcpy(r->host, f1);
		if (!strcmp(r->cls, "SOCKET")) {
			if (n != 2) return VI_ERROR_INV_RSRC_NAME;
			r->a = strtol(f2, NULL, 10);
			snprintf(r->canonical, sizeof r->canonical, "TCPIP%d::%s::%ld::SOCKET", r->board, r->host, r->a);
		} else
			snprintf(r->canonical, sizeof r->canonical, "TCPIP%d::%s::%s::INSTR", r->board, r->host, n > 1 ? f2 : "inst0");
		return VI_SUCCESS;
	case INTF_ASRL:
		if (n) return VI_ERROR_INV_RSRC_NAME;
		if (name[4] == '/')
			snprintf(r->canonical, sizeof r->canonical, "ASRL%s::INSTR", r->path);
		else
			snprintf(r->canonical, sizeof r->canonical, "ASRL%d::INSTR", r->board);
		return VI_SUCCESS;
	case INTF_USB:
		if (n < 3) return VI_ERROR_INV_RSRC_NAME;
		r->a = strtol(f1, NULL, 0);
		r->b = strtol(f2, NULL, 0);
		snprintf(r->serial, sizeof r->serial, "%s", f3);
		snprintf(r->canonical, sizeof r->canonical, "USB%d::0x%04lX::0x%04lX::%s::%s", r->board, r->a, r->b, f3, r->cls);
		return VI_SUCCESS;
	default: {
		int plen = (int)strcspn(name, "0123456789:");
		r->a = n > 0 ? strtol(f1, NULL, 10) : 0;
		r->b = n > 1 ? strtol(f2, NULL, 10) : -1;
		if (n > 1)
			snprintf(r->canonical, sizeof r->canonical, "%.*s%d::%s::%s::%s", plen, name, r->board, f1, f2, r->cls);
		else if (n > 0)
			snprintf(r->canonical, sizeof r->canonical, "%.*s%d::%s::%s", plen, name, r->board, f1, r->cls);
		else
			snprintf(r->canonical, sizeof r->canonical, "%.*s%d::%s", plen, name, r->board, r->cls);
		for (char *c = r->canonical; *c && c < r->canonical + plen; c++)
			*c = (char)toupper((unsigned char)*c);
		return VI_SUCCESS;
	}
	}
}

/* ---- devices: register space, control transfers and locks, shared by the sessions of a resource ---- */

static device *get_device(const char *name)
{
	device *d;
	for (d = g_devices; d; d = d->next)
		if (!strcmp(d->name, name))
			return d;
	d = calloc(1, sizeof *d);
	snprintf(d->name, sizeof d->name, "%s", name);
	d->next = g_devices;
	g_devices = d;
	return d;
}

/* ---- time ---- */

static void deadline_of(struct timespec *ts, uint32_t timeout)
{
	clock_gettime(CLOCK_REALTIME, ts);
	ts->tv_sec += timeout / 1000;
	ts->tv_nsec += (long)(timeout % 1000) * 1000000L;
	if (ts->tv_nsec >= 1000000000L) {
		ts->tv_sec++;
		ts->tv_nsec -= 1000000000L;
	}
}

static int wait_until(pthread_cond_t *cv, pthread_mutex_t *mu, uint32_t timeout, const struct timespec *deadline)
{
	if (timeout == 0xFFFFFFFFu) {
		pthread_cond_wait(cv, mu);
		return 0;
	}
	return pthread_cond_timedwait(cv, mu, deadline) == ETIMEDOUT;
}

static uint32_t timeout_of(session *s)
{
	attr *a = find_attr(&s->obj, A_TMO_VALUE);
	return (uint32_t)a->value;
}

static uint64_t attr_value(session *s, int32_t id)
{
	attr *a = find_attr(&s->obj, id);
	return a ? a->value : 0;
}

/* ---- events ---- */

static int mech_of(session *s, int32_t type)
{
	for (int i = 0; i < NEVENTS; i++)
		if (s->enabled[i].type == type)
			return s->enabled[i].mech;
	return 0;
}

static void set_mech(session *s, int32_t type, int mech)
{
	int free_slot = -1;
	for (int i = 0; i < NEVENTS; i++) {
		if (s->enabled[i].type == type) {
			s->enabled[i].mech = mech;
			return;
		}
		if (!s->enabled[i].type && free_slot < 0)
			free_slot = i;
	}
	if (free_slot >= 0) {
		s->enabled[free_slot].type = type;
		s->enabled[free_slot].mech = mech;
	}
}

static event *new_event(int32_t type)
{
	event *e = calloc(1, sizeof *e);
	e->obj.kind = K_EVENT;
	e->type = type;
	set_attr(&e->obj, A_EVENT_TYPE, (uint32_t)type, NULL);
	return e;
}

static void free_event(event *e)
{
	free_attrs(&e->obj);
	free(e);
}

/* Delivers an event: queued and/or handed to the installed handlers.  Called without s->mu held. */
static void post_event(session *s, event *proto)
{
	struct { ViHndlr fn; void *user; } calls[NHANDLERS];
	int ncalls = 0;
	pthread_mutex_lock(&s->mu);
	int mech = mech_of(s, proto->type);
	if (mech & VI_QUEUE) {
		int length = 0;
		event **tail = &s->queue;
		for (; *tail; tail = &(*tail)->next)
			length++;
		if (length < (int)attr_value(s, A_MAX_QUEUE_LENGTH)) {
			event *e = new_event(proto->type);
			for (int i = 0; i < proto->obj.nattrs; i++)
				set_attr(&e->obj, proto->obj.attrs[i].id, proto->obj.attrs[i].value, proto->obj.attrs[i].text);
			*tail = e;
			pthread_cond_broadcast(&s->cv);
		}
	}
	if (mech & VI_HNDLR)
		for (int i = 0; i < NHANDLERS; i++)
			if (s->handlers[i].fn && s->handlers[i].type == proto->type) {
				calls[ncalls].fn = s->handlers[i].fn;
				calls[ncalls++].user = s->handlers[i].user;
			}
	pthread_mutex_unlock(&s->mu);
	for (int i = 0; i < ncalls; i++) {
		event *e = new_event(proto->type);
		for (int j = 0; j < proto->obj.nattrs; j++)
			set_attr(&e->obj, proto->obj.attrs[j].id, proto->obj.attrs[j].value, proto->obj.attrs[j].text);
		ViObject h = add_object(&e->obj);
		calls[i].fn(s->handle, proto->type, h, calls[i].user);
		remove_object(h);
		free_event(e);
	}
	free_event(proto);
}

/* ---- device I/O ---- */

static void append_input(session *s, const unsigned char *data, size_t n)
{
	if (s->inlen + n > s->incap) {
		s->incap = (s->inlen + n) * 2;
		s->in = realloc(s->in, s->incap);
	}
	memcpy(s->in + s->inlen, data, n);
	s->inlen += n;
	pthread_cond_broadcast(&s->cv);
}

static void *reader_main(void *arg)
{
	session *s = arg;
	unsigned char buf[4096];
	while (!s->closing) {
		struct pollfd pfd = { s->fd, POLLIN, 0 };
		if (poll(&pfd, 1, 50) <= 0)
			continue;
		ssize_t n = read(s->fd, buf, sizeof buf);
		if (n <= 0) {
			if (n < 0 && (errno == EINTR || errno == EAGAIN))
				continue;
			pthread_mutex_lock(&s->mu);
			s->eof = 1;
			pthread_cond_broadcast(&s->cv);
			pthread_mutex_unlock(&s->mu);
			if (s->socket)
				break;
			usleep(50000);
			continue;
		}
		pthread_mutex_lock(&s->mu);
		append_input(s, buf, (size_t)n);
		unsigned char termchar = (unsigned char)attr_value(s, A_TERMCHAR);
		int any = mech_of(s, EV_ASRL_CHAR), term = mech_of(s, EV_ASRL_TERMCHAR);
		pthread_mutex_unlock(&s->mu);
		for (ssize_t i = 0; i < n; i++) {
			if (any)
				post_event(s, new_event(EV_ASRL_CHAR));
			if (term && buf[i] == termchar)
				post_event(s, new_event(EV_ASRL_TERMCHAR));
		}
	}
	return NULL;
}

static int locked_by_other(session *s)
{
	return s->dev->exclusive && s->dev->exclusive != s;
}

/* Reads up to count bytes: ends at the count, the termination character, or the end of a message. */
static ViStatus device_read(session *s, unsigned char *buf, uint32_t count, uint32_t *ret, volatile int *abort)
{
	struct timespec deadline;
	uint32_t timeout = timeout_of(s), n = 0;
	ViStatus status = VI_SUCCESS;
	deadline_of(&deadline, timeout);
	pthread_mutex_lock(&s->mu);
	if (locked_by_other(s))
		status = VI_ERROR_RSRC_LOCKED;
	int stop_on_term = attr_value(s, A_TERMCHAR_EN) || (s->intf == INTF_ASRL && attr_value(s, A_ASRL_END_IN) == 2);
	unsigned char termchar = (unsigned char)attr_value(s, A_TERMCHAR);
	while (status == VI_SUCCESS) {
		size_t i = 0;
		int term = 0;
		while (i < s->inlen && n < count) {
			buf[n++] = s->in[i++];
			if (stop_on_term && buf[n - 1] == termchar) {
				term = 1;
				break;
			}
		}
		memmove(s->in, s->in + i, s->inlen - i);
		s->inlen -= i;
		if (term) { status = VI_SUCCESS_TERM_CHAR; break; }
		if (n == count) { status = VI_SUCCESS_MAX_CNT; break; }
		if (n > 0 && s->intf != INTF_ASRL) break;  /* end of the message */
		if (abort && *abort) { status = VI_ERROR_ABORT; break; }
		if (s->eof) { status = s->socket ? VI_ERROR_CONN_LOST : VI_ERROR_IO; break; }
		if (wait_until(&s->cv, &s->mu, timeout, &deadline) && !(abort && *abort) && s->inlen == 0) {
			status = VI_ERROR_TMO;
			break;
		}
	}
	pthread_mutex_unlock(&s->mu);
	*ret = n;
	return status;
}

static ViStatus device_write(session *s, const unsigned char *buf, uint32_t count, uint32_t *ret)
{
	*ret = 0;
	if (locked_by_other(s))
		return VI_ERROR_RSRC_LOCKED;
	if (s->fd < 0) {
		pthread_mutex_lock(&s->mu);
		append_input(s, buf, count);
		pthread_mutex_unlock(&s->mu);
		*ret = count;
		return VI_SUCCESS;
	}
	while (*ret < count) {
		ssize_t n = s->socket ? send(s->fd, buf + *ret, count - *ret, MSG_NOSIGNAL) : write(s->fd, buf + *ret, count - *ret);
		if (n < 0 && errno == EINTR)
			continue;
		if (n <= 0)
			return s->socket ? VI_ERROR_CONN_LOST : VI_ERROR_IO;
		*ret += (uint32_t)n;
	}
	unsigned char termchar = (unsigned char)attr_value(s, A_TERMCHAR);
	if (s->intf == INTF_ASRL && attr_value(s, 0x3FFF0016 /* SendEndEn */) && attr_value(s, 0x3FFF00B4 /* AsrlEndOut */) == 2
		&& write(s->fd, &termchar, 1) != 1)
		return VI_ERROR_IO;
	return VI_SUCCESS;
}

/* ---- serial line settings ---- */

static const struct { int32_t baud; speed_t speed; } bauds[] = { { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 },
	{ 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 }, { 230400, B230400 } };

static ViStatus apply_serial(session *s)
{
	struct termios t;
	if (tcgetattr(s->fd, &t))
		return VI_ERROR_IO;
	cfmakeraw(&t);
	speed_t speed = 0;
	for (size_t i = 0; i < sizeof bauds / sizeof *bauds; i++)
		if (bauds[i].baud == (int32_t)attr_value(s, A_ASRL_BAUD))
			speed = bauds[i].speed;
	if (!speed)
		return VI_ERROR_NSUP_ATTR_STATE;
	cfsetispeed(&t, speed);
	cfsetospeed(&t, speed);
	static const tcflag_t sizes[] = { CS5, CS6, CS7, CS8 };
	int bits = (int)attr_value(s, A_ASRL_DATA_BITS), parity = (int)attr_value(s, A_ASRL_PARITY);
	int flow = (int)attr_value(s, A_ASRL_FLOW_CNTRL);
	if (bits < 5 || bits > 8 || parity > 2)
		return VI_ERROR_NSUP_ATTR_STATE;
	t.c_cflag = (t.c_cflag & ~(CSIZE | PARENB | PARODD | CSTOPB | CRTSCTS)) | sizes[bits - 5] | CLOCAL | CREAD;
	if (parity)
		t.c_cflag |= PARENB | (parity == 1 ? PARODD : 0);
	if (attr_value(s, A_ASRL_STOP_BITS) == 20)
		t.c_cflag |= CSTOPB;
	if (flow & 2)
		t.c_cflag |= CRTSCTS;
	if (flow & 1)
		t.c_iflag |= IXON | IXOFF;
	t.c_cc[VMIN] = 1;
	t.c_cc[VTIME] = 0;
	/* A pseudo-terminal keeps no character size or parity and refuses them: the session keeps the values. */
	tcsetattr(s->fd, TCSANOW, &t);
	return VI_SUCCESS;
}

/* ---- resource manager and sessions ---- */

ViStatus viOpenDefaultRM(ViObject *rm)
{
	object *o = calloc(1, sizeof *o);
	o->kind = K_RM;
	*rm = add_object(o);
	return VI_SUCCESS;
}

ViStatus viParseRsrcEx(ViObject rm, const char *name, int16_t *intfType, int16_t *intfNum, char *rsrcClass, char *expanded, char *alias)
{
	rsrc r;
	if (!get_object(rm, K_RM))
		return VI_ERROR_INV_OBJECT;
	ViStatus status = parse_rsrc(name, &r);
	if (status < 0)
		return status;
	*intfType = (int16_t)r.intf;
	*intfNum = (int16_t)r.board;
	if (rsrcClass) strcpy(rsrcClass, r.cls);
	if (expanded) strcpy(expanded, r.canonical);
	if (alias) alias[0] = 0;
	return VI_SUCCESS;
}

static ViStatus connect_socket(const rsrc *r, uint32_t timeout, int *fd)
{
	char port[16];
	struct addrinfo hints = { 0 }, *ai;
	hints.ai_socktype = SOCK_STREAM;
	snprintf(port, sizeof port, "%ld", r->a);
	if (getaddrinfo(r->host, port, &hints, &ai))
		return VI_ERROR_RSRC_NFOUND;
	*fd = socket(ai->ai_family, SOCK_STREAM, 0);
	fcntl(*fd, F_SETFL, O_NONBLOCK);
	int rc = connect(*fd, ai->ai_addr, ai->ai_addrlen);
	freeaddrinfo(ai);
	if (rc && errno == EINPROGRESS) {
		struct pollfd pfd = { *fd, POLLOUT, 0 };
		int error = 0;
		socklen_t len = sizeof error;
		rc = poll(&pfd, 1, timeout ? (int)timeout : 2000) == 1 && !getsockopt(*fd, SOL_SOCKET, SO_ERROR, &error, &len) && !error ? 0 : -1;
	}
	if (rc) {
		close(*fd);
		return VI_ERROR_RSRC_NFOUND;
	}
	fcntl(*fd, F_SETFL, 0);
	return VI_SUCCESS;
}

ViStatus viLock(ViObject vi, int32_t lockType, int32_t timeout, const char *requestedKey, char *accessKey);
ViStatus viClose(ViObject vi);

ViStatus viOpen(ViObject rm, const char *name, int32_t accessMode, int32_t openTimeout, ViObject *vi)
{
	rsrc r;
	int fd = -1;
	*vi = 0;
	if (!get_object(rm, K_RM))
		return VI_ERROR_INV_OBJECT;
	ViStatus status = parse_rsrc(name, &r);
	if (status < 0)
		return status;
	if (r.intf == INTF_TCPIP && !strcmp(r.cls, "SOCKET"))
		status = connect_socket(&r, (uint32_t)openTimeout, &fd);
	else if (r.intf == INTF_ASRL && (fd = open(r.path, O_RDWR | O_NOCTTY)) < 0)
		status = VI_ERROR_RSRC_NFOUND;
	if (status < 0)
		return status;

	session *s = calloc(1, sizeof *s);
	s->obj.kind = K_SESSION;
	s->intf = r.intf;
	s->fd = fd;
	s->socket = r.intf == INTF_TCPIP && fd >= 0;
	pthread_mutex_init(&s->mu, NULL);
	pthread_cond_init(&s->cv, NULL);
	object *o = &s->obj;
	char text[300];
	set_attr(o, A_RSRC_NAME, 0, r.canonical);
	set_attr(o, A_RSRC_CLASS, 0, r.cls);
	set_attr(o, A_RSRC_MANF_NAME, 0, "VISA stand-in");
	set_attr(o, 0x3FFF0175 /* RsrcManfID */, 0x3FFF, NULL);
	set_attr(o, 0x3FFF0003 /* RsrcImplVersion */, 0x00100000, NULL);
	set_attr(o, A_RSRC_SPEC_VERSION, 0x00500800, NULL);
	set_attr(o, A_RSRC_LOCK_STATE, 0, NULL);
	set_attr(o, A_INTF_TYPE, (uint64_t)r.intf, NULL);
	set_attr(o, A_INTF_NUM, (uint64_t)r.board, NULL);
	snprintf(text, sizeof text, "%.*s%d (stand-in)", (int)strcspn(r.canonical, "0123456789:"), r.canonical, r.board);
	set_attr(o, A_INTF_INST_NAME, 0, text);
	set_attr(o, A_TMO_VALUE, 2000, NULL);
	set_attr(o, A_MAX_QUEUE_LENGTH, 50, NULL);
	set_attr(o, A_TERMCHAR, '\n', NULL);
	set_attr(o, A_TERMCHAR_EN, 0, NULL);
	set_attr(o, 0x3FFF0016 /* SendEndEn */, 1, NULL);
	set_attr(o, 0x3FFF001C /* IOProt */, 1, NULL);
	set_attr(o, 0x3FFF0192 /* FileAppendEn */, 0, NULL);
	set_attr(o, 0x3FFF002A /* RdBufOperMode */, 3, NULL);
	set_attr(o, A_WR_BUF_OPER_MODE, 1, NULL);
	set_attr(o, 0x3FFF001E /* DmaAllowEn */, 0, NULL);
	switch (r.intf) {
	case INTF_TCPIP:
		set_attr(o, A_TCPIP_HOSTNAME, 0, r.host);
		set_attr(o, A_TCPIP_ADDR, 0, r.host);
		set_attr(o, A_TCPIP_PORT, (uint64_t)r.a, NULL);
		break;
	case INTF_ASRL:
		set_attr(o, A_ASRL_BAUD, 9600, NULL);
		set_attr(o, A_ASRL_DATA_BITS, 8, NULL);
		set_attr(o, A_ASRL_PARITY, 0, NULL);
		set_attr(o, A_ASRL_STOP_BITS, 10, NULL);
		set_attr(o, A_ASRL_FLOW_CNTRL, 0, NULL);
		set_attr(o, A_ASRL_END_IN, 2, NULL);
		set_attr(o, 0x3FFF00B4 /* AsrlEndOut */, 0, NULL);
		apply_serial(s);
		break;
	case INTF_GPIB:
		set_attr(o, A_GPIB_PRIMARY_ADDR, (uint64_t)r.a, NULL);
		set_attr(o, A_GPIB_SECONDARY_ADDR, (uint64_t)(int64_t)r.b, NULL);
		set_attr(o, A_GPIB_REN_STATE, 0, NULL);
		set_attr(o, 0x3FFF001B /* GpibReaddrEn */, 1, NULL);
		set_attr(o, 0x3FFF0184 /* GpibUnaddrEn */, 0, NULL);
		if (!strcmp(r.cls, "INTFC")) {
			set_attr(o, A_GPIB_ATN_STATE, 0, NULL);
			set_attr(o, A_GPIB_ADDR_STATE, 0, NULL);
			set_attr(o, A_GPIB_CIC_STATE, 0, NULL);
		}
		break;
	case INTF_USB:
		set_attr(o, A_MANF_ID, (uint64_t)r.a, NULL);
		set_attr(o, A_MODEL_CODE, (uint64_t)r.b, NULL);
		set_attr(o, A_USB_SERIAL_NUM, 0, r.serial);
		set_attr(o, A_MANF_NAME, 0, "VISA stand-in");
		set_attr(o, A_MODEL_NAME, 0, "Memory-backed USB device");
		set_attr(o, 0x3FFF01A1 /* UsbIntfcNum */, 0, NULL);
		set_attr(o, 0x3FFF01A7 /* UsbProtocol */, 1, NULL);
		set_attr(o, 0x3FFF01AF /* UsbMaxIntrSize */, 64, NULL);
		set_attr(o, 0x3FFF019F /* Is4882Compliant */, 1, NULL);
		set_attr(o, A_GPIB_REN_STATE, 0, NULL);
		break;
	case INTF_VXI:
	case INTF_GPIB_VXI:
		set_attr(o, A_VXI_LA, (uint64_t)r.a, NULL);
		if (!strcmp(r.cls, "BACKPLANE")) {
			set_attr(o, A_VXI_TRIG_STATUS, 0, NULL);
			set_attr(o, A_VXI_VME_SYSFAIL_STATE, 0, NULL);
		}
		break;
	}
	pthread_mutex_lock(&g_mu);
	s->dev = get_device(r.canonical);
	pthread_mutex_unlock(&g_mu);
	s->handle = add_object(o);
	if (fd >= 0)
		pthread_create(&s->reader, NULL, reader_main, s);
	*vi = s->handle;
	if (accessMode & 3) {
		char key[256];
		status = viLock(s->handle, accessMode & 3, openTimeout, NULL, key);
		if (status < 0) {
			viClose(s->handle);
			*vi = 0;
			return status;
		}
	}
	return VI_SUCCESS;
}

static void unlock_all(session *s);

ViStatus viClose(ViObject vi)
{
	object *o = get_object(vi, K_FREE);
	if (!o)
		return VI_ERROR_INV_OBJECT;
	remove_object(vi);
	if (o->kind == K_EVENT) {
		free_event((event *)o);
		return VI_SUCCESS;
	}
	if (o->kind == K_SESSION) {
		session *s = (session *)o;
		pthread_mutex_lock(&s->mu);
		s->closing = 1;
		for (job *j = s->jobs; j; j = j->next)
			j->abort = 1;
		pthread_cond_broadcast(&s->cv);
		while (s->jobs)
			pthread_cond_wait(&s->cv, &s->mu);
		pthread_mutex_unlock(&s->mu);
		if (s->fd >= 0) {
			pthread_join(s->reader, NULL);
			close(s->fd);
		}
		unlock_all(s);
		while (s->queue) {
			event *e = s->queue;
			s->queue = e->next;
			free_event(e);
		}
		free(s->in);
		free(s->rbuf);
	}
	free_attrs(o);
	free(o);
	return VI_SUCCESS;
}

static session *get_session(ViObject vi)
{
	return (session *)get_object(vi, K_SESSION);
}

/* ---- attributes ---- */

ViStatus viGetAttribute(ViObject vi, int32_t id, void *value)
{
	object *o = get_object(vi, K_FREE);
	if (!o || o->kind == K_RM)
		return VI_ERROR_INV_OBJECT;
	uint64_t number = 0;
	if (o->kind == K_SESSION) {
		session *s = (session *)o;
		pthread_mutex_lock(&s->mu);
		int done = 1;
		if (id == A_ASRL_AVAIL_NUM && s->intf == INTF_ASRL)
			number = s->inlen;
		else if (id == A_RSRC_LOCK_STATE)
			number = s->dev->exclusive ? 1 : s->dev->shared ? 2 : 0;
		else
			done = 0;
		pthread_mutex_unlock(&s->mu);
		if (done) {
			memcpy(value, &number, sizeof number);
			return VI_SUCCESS;
		}
	}
	attr *a = find_attr(o, id);
	if (!a)
		return VI_ERROR_NSUP_ATTR;
	if (is_string_attr(id))
		strcpy(value, a->text ? a->text : "");
	else
		memcpy(value, &a->value, sizeof a->value);
	return VI_SUCCESS;
}

ViStatus viSetAttribute(ViObject vi, int32_t id, uintptr_t value)
{
	session *s = get_session(vi);
	if (!s)
		return get_object(vi, K_EVENT) ? VI_ERROR_ATTR_READONLY : VI_ERROR_INV_OBJECT;
	for (size_t i = 0; i < sizeof read_only / sizeof *read_only; i++)
		if (read_only[i] == id)
			return find_attr(&s->obj, id) ? VI_ERROR_ATTR_READONLY : VI_ERROR_NSUP_ATTR;
	attr *a = find_attr(&s->obj, id);
	if (!a)
		return VI_ERROR_NSUP_ATTR;
	pthread_mutex_lock(&s->mu);
	uint64_t old = a->value;
	if (is_string_attr(id))
		set_attr(&s->obj, id, 0, (const char *)(uintptr_t)value);
	else
		a->value = value;
	ViStatus status = VI_SUCCESS;
	if (s->intf == INTF_ASRL && (id == A_ASRL_BAUD || id == A_ASRL_DATA_BITS || id == A_ASRL_PARITY
		|| id == A_ASRL_STOP_BITS || id == A_ASRL_FLOW_CNTRL) && (status = apply_serial(s)) < 0)
		a->value = old;
	pthread_mutex_unlock(&s->mu);
	return status;
}

static const struct { ViStatus status; const char *text; } descriptions[] = {
	{ VI_SUCCESS, "Operation completed successfully." },
	{ VI_SUCCESS_TERM_CHAR, "The specified termination character was read." },
	{ VI_SUCCESS_MAX_CNT, "The number of bytes read is equal to the input count." },
	{ VI_ERROR_SYSTEM_ERROR, "Unknown system error (miscellaneous error)." },
	{ VI_ERROR_INV_OBJECT, "The given session or object reference is invalid." },
	{ VI_ERROR_RSRC_LOCKED, "Specified type of lock cannot be obtained or specified operation cannot be performed, because the resource is locked." },
	{ VI_ERROR_RSRC_NFOUND, "Insufficient location information or the device or resource is not present in the system." },
	{ VI_ERROR_INV_RSRC_NAME, "Invalid resource reference specified.  Parsing error." },
	{ VI_ERROR_TMO, "Timeout expired before operation completed." },
	{ VI_ERROR_INV_JOB_ID, "Specified job identifier is invalid." },
	{ VI_ERROR_NSUP_ATTR, "The specified attribute is not defined or supported by the referenced session, event, or find list." },
	{ VI_ERROR_NSUP_ATTR_STATE, "The specified state of the attribute is not valid, or is not supported as defined by the session, event, or find list." },
	{ VI_ERROR_ATTR_READONLY, "The specified attribute is Read Only." },
	{ VI_ERROR_INV_LOCK_TYPE, "The specified type of lock is not supported by this resource." },
	{ VI_ERROR_INV_ACCESS_KEY, "The access key to the resource associated with this session is invalid." },
	{ VI_ERROR_INV_MECH, "Invalid mechanism specified." },
	{ VI_ERROR_HNDLR_NINSTALLED, "A handler is not currently installed for the specified event." },
	{ VI_ERROR_INV_HNDLR_REF, "The given handler reference is invalid." },
	{ VI_ERROR_NENABLED, "The session must be enabled for events of the specified type in order to receive them." },
	{ VI_ERROR_ABORT, "The operation was aborted." },
	{ VI_ERROR_IO, "Could not perform operation because of I/O error." },
	{ VI_ERROR_INV_FMT, "A format specifier in the format string is invalid." },
	{ VI_ERROR_INV_SPACE, "Invalid address space specified." },
	{ VI_ERROR_INV_OFFSET, "Invalid offset specified." },
	{ VI_ERROR_INV_WIDTH, "Invalid access width specified." },
	{ VI_ERROR_NSUP_VAR_WIDTH, "Cannot support source and destination widths that are different." },
	{ VI_ERROR_NSUP_OPER, "The given session or object reference does not support this operation." },
	{ VI_ERROR_SESN_NLOCKED, "The current session did not have any lock on the resource." },
	{ VI_ERROR_CONN_LOST, "The connection for the given session has been lost." },
	{ VI_ERROR_ALLOC, "Insufficient system resources to perform necessary memory allocation." },
	{ VI_ERROR_INV_MASK, "Invalid buffer mask specified." },
	{ VI_ERROR_TRIG_NMAPPED, "The path from trigSrc to trigDest is not currently mapped." },
	{ VI_ERROR_INV_SIZE, "Invalid size specified." },
	{ VI_ERROR_INV_MODE, "Invalid mode specified." },
	{ VI_ERROR_INV_LINE, "Invalid line specified." },
	{ VI_ERROR_FILE_ACCESS, "An error occurred while trying to open the specified file." },
	{ VI_ERROR_FILE_IO, "An error occurred while performing I/O on the specified file." },
};

ViStatus viStatusDesc(ViObject vi, ViStatus status, char *desc)
{
	for (size_t i = 0; i < sizeof descriptions / sizeof *descriptions; i++)
		if (descriptions[i].status == status) {
			strcpy(desc, descriptions[i].text);
			return VI_SUCCESS;
		}
	sprintf(desc, "Unknown status code 0x%08X.", (unsigned)status);
	return VI_WARN_UNKNOWN_STATUS;
}

/* ---- basic I/O ---- */

ViStatus viRead(ViObject vi, unsigned char *buf, int32_t count, int32_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	return device_read(s, buf, (uint32_t)count, (uint32_t *)retCount, NULL);
}

ViStatus viWrite(ViObject vi, const unsigned char *buf, int32_t count, int32_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	return device_write(s, buf, (uint32_t)count, (uint32_t *)retCount);
}

ViStatus viReadToFile(ViObject vi, const char *fileName, int32_t count, int32_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	*retCount = 0;
	FILE *f = fopen(fileName, attr_value(s, 0x3FFF0192 /* FileAppendEn */) ? "ab" : "wb");
	if (!f)
		return VI_ERROR_FILE_ACCESS;
	unsigned char *buf = malloc((size_t)count);
	ViStatus status = device_read(s, buf, (uint32_t)count, (uint32_t *)retCount, NULL);
	if (fwrite(buf, 1, (size_t)*retCount, f) != (size_t)*retCount)
		status = VI_ERROR_FILE_IO;
	free(buf);
	fclose(f);
	return status;
}

ViStatus viWriteFromFile(ViObject vi, const char *fileName, int32_t count, int32_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	*retCount = 0;
	FILE *f = fopen(fileName, "rb");
	if (!f)
		return VI_ERROR_FILE_ACCESS;
	unsigned char *buf = malloc((size_t)count);
	size_t n = fread(buf, 1, (size_t)count, f);
	ViStatus status = ferror(f) ? VI_ERROR_FILE_IO : device_write(s, buf, (uint32_t)n, (uint32_t *)retCount);
	free(buf);
	fclose(f);
	return status;
}

static ViStatus flush_write_buffer(session *s)
{
	uint32_t n;
	ViStatus status = s->wlen ? device_write(s, s->wbuf, (uint32_t)s->wlen, &n) : VI_SUCCESS;
	s->wlen = 0;
	return status;
}

ViStatus viFlush(ViObject vi, int16_t mask)
{
	session *s = get_session(vi);
	ViStatus status = VI_SUCCESS;
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (mask & (1 | 4)) {            /* formatted read buffer */
		s->rlen = s->rpos = 0;
		s->rend = 0;
	}
	if (mask & 2)                     /* formatted write buffer: send it */
		status = flush_write_buffer(s);
	if (mask & 8)
		s->wlen = 0;
	if (mask & (16 | 64)) {          /* I/O receive buffer */
		if (s->intf == INTF_ASRL)
			tcflush(s->fd, TCIFLUSH);
		pthread_mutex_lock(&s->mu);
		s->inlen = 0;
		pthread_mutex_unlock(&s->mu);
	}
	if (mask & 32 && s->intf == INTF_ASRL)
		tcdrain(s->fd);
	if (mask & 128 && s->intf == INTF_ASRL)
		tcflush(s->fd, TCOFLUSH);
	return status;
}

ViStatus viClear(ViObject vi)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	return viFlush(vi, 1 | 8 | 64 | 128);
}

ViStatus viSetBuf(ViObject vi, int16_t mask, int32_t size)
{
	if (!get_session(vi))
		return VI_ERROR_INV_OBJECT;
	if (!mask || (mask & ~(1 | 2 | 16 | 32)))
		return VI_ERROR_INV_MASK;
	return size < 0 ? VI_ERROR_ALLOC : VI_SUCCESS;
}

/* A message waits while a written message has not been read back from a memory-backed device. */
ViStatus viReadSTB(ViObject vi, int16_t *status)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	pthread_mutex_lock(&s->mu);
	*status = s->fd < 0 && s->inlen ? 0x10 : 0;
	pthread_mutex_unlock(&s->mu);
	return VI_SUCCESS;
}

ViStatus viAssertTrigger(ViObject vi, int16_t protocol)
{
	return get_session(vi) ? VI_SUCCESS : VI_ERROR_INV_OBJECT;
}

ViStatus viGpibControlREN(ViObject vi, int16_t mode)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (s->intf != INTF_GPIB && s->intf != INTF_USB)
		return VI_ERROR_NSUP_OPER;
	if (mode != 6)                    /* AddressAndGtl leaves REN as it is */
		set_attr(&s->obj, A_GPIB_REN_STATE, mode == 0 || mode == 2 ? 0 : 1, NULL);
	return VI_SUCCESS;
}

/* GPIB INTFC sessions: the interface keeps its controller-in-charge, ATN and address states. */
ViStatus viGpibSendIFC(ViObject vi)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_GPIB_CIC_STATE))
		return VI_ERROR_NSUP_OPER;
	set_attr(&s->obj, A_GPIB_CIC_STATE, 1, NULL);
	set_attr(&s->obj, A_GPIB_ADDR_STATE, 0, NULL);
	return VI_SUCCESS;
}

ViStatus viGpibControlATN(ViObject vi, int16_t mode)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_GPIB_CIC_STATE))
		return VI_ERROR_NSUP_OPER;
	if (mode < 0 || mode > 3)
		return VI_ERROR_INV_MODE;
	set_attr(&s->obj, A_GPIB_ATN_STATE, (uint64_t)(mode & 1), NULL);
	return VI_SUCCESS;
}

ViStatus viGpibPassControl(ViObject vi, int16_t primAddr, int16_t secAddr)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_GPIB_CIC_STATE))
		return VI_ERROR_NSUP_OPER;
	set_attr(&s->obj, A_GPIB_CIC_STATE, 0, NULL);
	return VI_SUCCESS;
}

/* The interface's own talk and listen addresses address it; UNT and UNL unaddress it. */
ViStatus viGpibCommand(ViObject vi, const unsigned char *buf, int32_t count, int32_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	attr *state = find_attr(&s->obj, A_GPIB_ADDR_STATE);
	if (!state)
		return VI_ERROR_NSUP_OPER;
	unsigned char pad = (unsigned char)attr_value(s, A_GPIB_PRIMARY_ADDR);
	for (int32_t i = 0; i < count; i++) {
		unsigned char c = buf[i] & 0x7F;
		if (c == (0x40 | pad) || c == (0x20 | pad))
			state->value = c & 0x40 ? 1 : 2;
		else if ((c == 0x5F && state->value == 1) || (c == 0x3F && state->value == 2))
			state->value = 0;
	}
	*retCount = count;
	return VI_SUCCESS;
}

ViStatus viUsbControlOut(ViObject vi, int16_t requestType, int16_t request, int16_t value, int16_t index, int16_t length, const unsigned char *buf)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (s->intf != INTF_USB)
		return VI_ERROR_NSUP_OPER;
	int n = length < 0 ? 0 : length > 256 ? 256 : length;
	unsigned char r = (unsigned char)request;
	if (buf)
		memcpy(s->dev->control[r], buf, (size_t)n);
	s->dev->control_len[r] = buf ? n : 0;
	return VI_SUCCESS;
}

ViStatus viUsbControlIn(ViObject vi, int16_t requestType, int16_t request, int16_t value, int16_t index, int16_t length, unsigned char *buf, int16_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (s->intf != INTF_USB)
		return VI_ERROR_NSUP_OPER;
	unsigned char r = (unsigned char)request;
	int n = s->dev->control_len[r] < length ? s->dev->control_len[r] : length;
	memcpy(buf, s->dev->control[r], (size_t)n);
	*retCount = (int16_t)n;
	return VI_SUCCESS;
}

/* ---- locking ---- */

ViStatus viLock(ViObject vi, int32_t lockType, int32_t timeout, const char *requestedKey, char *accessKey)
{
	session *s = get_session(vi);
	struct timespec deadline;
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (lockType != 1 && lockType != 2)
		return VI_ERROR_INV_LOCK_TYPE;
	deadline_of(&deadline, (uint32_t)timeout);
	device *d = s->dev;
	ViStatus status = VI_SUCCESS;
	pthread_mutex_lock(&g_mu);
	for (;;) {
		if (lockType == 1) {
			if (d->exclusive == s) { s->exclusive++; status = VI_SUCCESS_NESTED_EXCLUSIVE; break; }
			if (!d->exclusive && d->shared == s->shared) { d->exclusive = s; s->exclusive = 1; break; }
		} else {
			if (s->shared) { s->shared++; d->shared++; status = VI_SUCCESS_NESTED_SHARED; break; }
			if (!d->exclusive || d->exclusive == s) {
				if (!d->shared) {
					if (requestedKey && *requestedKey)
						snprintf(d->key, sizeof d->key, "%s", requestedKey);
					else
						snprintf(d->key, sizeof d->key, "StandInKey%p", (void *)s);
				} else if (!requestedKey || strcmp(requestedKey, d->key)) {
					status = VI_ERROR_INV_ACCESS_KEY;
					break;
				}
				s->shared = 1;
				d->shared++;
				break;
			}
		}
		if (timeout == 0 || wait_until(&g_cv, &g_mu, (uint32_t)timeout, &deadline)) {
			status = VI_ERROR_RSRC_LOCKED;
			break;
		}
	}
	if (status >= 0 && lockType == 2 && accessKey)
		strcpy(accessKey, d->key);
	pthread_mutex_unlock(&g_mu);
	return status;
}

ViStatus viUnlock(ViObject vi)
{
	session *s = get_session(vi);
	ViStatus status = VI_SUCCESS;
	if (!s)
		return VI_ERROR_INV_OBJECT;
	pthread_mutex_lock(&g_mu);
	if (s->exclusive) {
		if (--s->exclusive == 0)
			s->dev->exclusive = NULL;
	} else if (s->shared) {
		s->shared--;
		s->dev->shared--;
	} else
		status = VI_ERROR_SESN_NLOCKED;
	pthread_cond_broadcast(&g_cv);
	pthread_mutex_unlock(&g_mu);
	return status;
}

static void unlock_all(session *s)
{
	pthread_mutex_lock(&g_mu);
	if (s->exclusive)
		s->dev->exclusive = NULL;
	s->dev->shared -= s->shared;
	s->exclusive = s->shared = 0;
	pthread_cond_broadcast(&g_cv);
	pthread_mutex_unlock(&g_mu);
}

/* ---- events ---- */

ViStatus viEnableEvent(ViObject vi, int32_t eventType, int16_t mechanism, int32_t context)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!mechanism || (mechanism & ~(VI_QUEUE | VI_HNDLR)))
		return VI_ERROR_INV_MECH;
	pthread_mutex_lock(&s->mu);
	ViStatus status = VI_SUCCESS;
	int installed = 0;
	for (int i = 0; i < NHANDLERS; i++)
		installed |= s->handlers[i].fn && s->handlers[i].type == eventType;
	int mech = mech_of(s, eventType);
	if ((mechanism & VI_HNDLR) && !installed)
		status = VI_ERROR_HNDLR_NINSTALLED;
	else if ((mech & mechanism) == mechanism)
		status = VI_SUCCESS_EVENT_EN;
	else
		set_mech(s, eventType, mech | mechanism);
	pthread_mutex_unlock(&s->mu);
	return status;
}

ViStatus viDisableEvent(ViObject vi, int32_t eventType, int16_t mechanism)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	pthread_mutex_lock(&s->mu);
	ViStatus status = VI_SUCCESS_EVENT_DIS;
	for (int i = 0; i < NEVENTS; i++)
		if (s->enabled[i].type && (eventType == EV_ALL_ENABLED || s->enabled[i].type == eventType) && (s->enabled[i].mech & mechanism)) {
			s->enabled[i].mech &= ~mechanism;
			status = VI_SUCCESS;
		}
	pthread_mutex_unlock(&s->mu);
	return status;
}

ViStatus viDiscardEvents(ViObject vi, int32_t eventType, int16_t mechanism)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	ViStatus status = VI_SUCCESS_QUEUE_EMPTY;
	pthread_mutex_lock(&s->mu);
	if (mechanism & VI_QUEUE)
		for (event **e = &s->queue; *e;) {
			if (eventType == EV_ALL_ENABLED || (*e)->type == eventType) {
				event *gone = *e;
				*e = gone->next;
				free_event(gone);
				status = VI_SUCCESS;
			} else
				e = &(*e)->next;
		}
	pthread_mutex_unlock(&s->mu);
	return status;
}

ViStatus viWaitOnEvent(ViObject vi, int32_t inEventType, int32_t timeout, int32_t outEventType, ViObject *outContext)
{
	session *s = get_session(vi);
	struct timespec deadline;
	if (!s)
		return VI_ERROR_INV_OBJECT;
	*outContext = 0;
	deadline_of(&deadline, (uint32_t)timeout);
	ViStatus status = VI_SUCCESS;
	pthread_mutex_lock(&s->mu);
	if (inEventType != EV_ALL_ENABLED && !(mech_of(s, inEventType) & VI_QUEUE))
		status = VI_ERROR_NENABLED;
	while (status == VI_SUCCESS) {
		event **e = &s->queue;
		while (*e && inEventType != EV_ALL_ENABLED && (*e)->type != inEventType)
			e = &(*e)->next;
		if (*e) {
			event *found = *e;
			*e = found->next;
			*outContext = add_object(&found->obj);
			break;
		}
		if (timeout == 0 || s->closing || wait_until(&s->cv, &s->mu, (uint32_t)timeout, &deadline))
			status = VI_ERROR_TMO;
	}
	pthread_mutex_unlock(&s->mu);
	return status;
}

ViStatus viInstallHandler(ViObject vi, int32_t eventType, ViHndlr handler, int32_t userHandle)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!handler)
		return VI_ERROR_INV_HNDLR_REF;
	ViStatus status = VI_ERROR_SYSTEM_ERROR;
	pthread_mutex_lock(&s->mu);
	for (int i = 0; i < NHANDLERS; i++)
		if (!s->handlers[i].fn) {
			s->handlers[i].type = eventType;
			s->handlers[i].fn = handler;
			s->handlers[i].user = (void *)(intptr_t)userHandle;
			status = VI_SUCCESS;
			break;
		}
	pthread_mutex_unlock(&s->mu);
	return status;
}

ViStatus viUninstallHandler(ViObject vi, int32_t eventType, ViHndlr handler, int32_t userHandle)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	ViStatus status = VI_ERROR_INV_HNDLR_REF;
	pthread_mutex_lock(&s->mu);
	for (int i = 0; i < NHANDLERS; i++)
		if (s->handlers[i].fn && s->handlers[i].type == eventType && (!handler || s->handlers[i].fn == handler)) {
			s->handlers[i].fn = NULL;
			status = VI_SUCCESS;
		}
	pthread_mutex_unlock(&s->mu);
	return status;
}

/* ---- asynchronous I/O ---- */

static void *job_main(void *arg)
{
	job *j = arg;
	session *s = j->s;
	uint32_t n = 0;
	ViStatus status = j->read ? device_read(s, j->buf, (uint32_t)j->count, &n, &j->abort)
		: device_write(s, j->buf, (uint32_t)j->count, &n);
	event *e = new_event(EV_IO_COMPLETION);
	set_attr(&e->obj, A_STATUS, (uint32_t)status, NULL);
	set_attr(&e->obj, A_JOB_ID, (uint32_t)j->id, NULL);
	set_attr(&e->obj, A_RET_COUNT, n, NULL);
	set_attr(&e->obj, A_BUFFER, (uintptr_t)j->buf, NULL);
	set_attr(&e->obj, A_OPER_NAME, 0, j->read ? "viReadAsync" : "viWriteAsync");
	if (!s->closing)
		post_event(s, e);
	else
		free_event(e);
	pthread_mutex_lock(&s->mu);
	for (job **p = &s->jobs; *p; p = &(*p)->next)
		if (*p == j) {
			*p = j->next;
			break;
		}
	pthread_cond_broadcast(&s->cv);
	pthread_mutex_unlock(&s->mu);
	free(j);
	return NULL;
}

static ViStatus start_job(ViObject vi, unsigned char *buf, int32_t count, int32_t *jobId, int read)
{
	session *s = get_session(vi);
	pthread_t thread;
	if (!s)
		return VI_ERROR_INV_OBJECT;
	job *j = calloc(1, sizeof *j);
	j->s = s;
	j->buf = buf;
	j->count = count;
	j->read = read;
	pthread_mutex_lock(&g_mu);
	j->id = g_next_job++;
	pthread_mutex_unlock(&g_mu);
	*jobId = j->id;
	pthread_mutex_lock(&s->mu);
	j->next = s->jobs;
	s->jobs = j;
	pthread_mutex_unlock(&s->mu);
	pthread_create(&thread, NULL, job_main, j);
	pthread_detach(thread);
	return VI_SUCCESS;
}

ViStatus viReadAsync(ViObject vi, unsigned char *buf, int32_t count, int32_t *jobId)
{
	return start_job(vi, buf, count, jobId, 1);
}

ViStatus viWriteAsync(ViObject vi, unsigned char *buf, int32_t count, int32_t *jobId)
{
	return start_job(vi, buf, count, jobId, 0);
}

ViStatus viTerminate(ViObject vi, int16_t degree, int32_t jobId)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	ViStatus status = VI_ERROR_INV_JOB_ID;
	pthread_mutex_lock(&s->mu);
	for (job *j = s->jobs; j; j = j->next)
		if (jobId == 0 || j->id == jobId) {
			j->abort = 1;
			status = VI_SUCCESS;
		}
	pthread_cond_broadcast(&s->cv);
	pthread_mutex_unlock(&s->mu);
	return status;
}

/* ---- register space of the memory-backed devices ---- */

static ViStatus mem_at(ViObject vi, int16_t space, uint64_t offset, size_t width, size_t count, unsigned char **p)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (s->fd >= 0)
		return VI_ERROR_NSUP_OPER;
	if (space <= 0 || space >= NSPACES)
		return VI_ERROR_INV_SPACE;
	if (offset + width * count > MEM_SIZE)
		return VI_ERROR_INV_OFFSET;
	if (locked_by_other(s))
		return VI_ERROR_RSRC_LOCKED;
	pthread_mutex_lock(&g_mu);
	if (!s->dev->mem[space])
		s->dev->mem[space] = calloc(1, MEM_SIZE);
	pthread_mutex_unlock(&g_mu);
	*p = s->dev->mem[space] + offset;
	return VI_SUCCESS;
}

#define REGISTER_ACCESS(bits, type)                                                                              \
	ViStatus viIn##bits(ViObject vi, int16_t space, uint64_t offset, type *value)                            \
	{                                                                                                        \
		unsigned char *p;                                                                                \
		ViStatus status = mem_at(vi, space, offset, sizeof(type), 1, &p);                                \
		if (status >= 0)                                                                                 \
			memcpy(value, p, sizeof(type));                                                          \
		return status;                                                                                   \
	}                                                                                                        \
	ViStatus viIn##bits##Ex(ViObject vi, int16_t space, int64_t offset, type *value)                         \
	{                                                                                                        \
		return viIn##bits(vi, space, (uint64_t)offset, value);                                           \
	}                                                                                                        \
	ViStatus viOut##bits(ViObject vi, int16_t space, uint64_t offset, type value)                            \
	{                                                                                                        \
		unsigned char *p;                                                                                \
		ViStatus status = mem_at(vi, space, offset, sizeof(type), 1, &p);                                \
		if (status >= 0)                                                                                 \
			memcpy(p, &value, sizeof(type));                                                         \
		return status;                                                                                   \
	}                                                                                                        \
	ViStatus viOut##bits##Ex(ViObject vi, int16_t space, int64_t offset, type value)                         \
	{                                                                                                        \
		return viOut##bits(vi, space, (uint64_t)offset, value);                                          \
	}                                                                                                        \
	ViStatus viMoveIn##bits(ViObject vi, int16_t space, uint64_t offset, int32_t length, type *buf)          \
	{                                                                                                        \
		unsigned char *p;                                                                                \
		ViStatus status = mem_at(vi, space, offset, sizeof(type), (size_t)length, &p);                   \
		if (status >= 0)                                                                                 \
			memcpy(buf, p, sizeof(type) * (size_t)length);                                           \
		return status;                                                                                   \
	}                                                                                                        \
	ViStatus viMoveIn##bits##Ex(ViObject vi, int16_t space, int64_t offset, int32_t length, type *buf)       \
	{                                                                                                        \
		return viMoveIn##bits(vi, space, (uint64_t)offset, length, buf);                                 \
	}                                                                                                        \
	ViStatus viMoveOut##bits(ViObject vi, int16_t space, uint64_t offset, int32_t length, const type *buf)   \
	{                                                                                                        \
		unsigned char *p;                                                                                \
		ViStatus status = mem_at(vi, space, offset, sizeof(type), (size_t)length, &p);                   \
		if (status >= 0)                                                                                 \
			memcpy(p, buf, sizeof(type) * (size_t)length);                                           \
		return status;                                                                                   \
	}                                                                                                        \
	ViStatus viMoveOut##bits##Ex(ViObject vi, int16_t space, int64_t offset, int32_t length, const type *buf) \
	{                                                                                                        \
		return viMoveOut##bits(vi, space, (uint64_t)offset, length, buf);                                \
	}

REGISTER_ACCESS(8, uint8_t)
REGISTER_ACCESS(16, int16_t)
REGISTER_ACCESS(32, int32_t)
REGISTER_ACCESS(64, int64_t)

ViStatus viMove(ViObject vi, int16_t srcSpace, uint64_t srcOffset, int16_t srcWidth, int16_t destSpace, uint64_t destOffset, int16_t destWidth, int32_t length)
{
	unsigned char *src, *dest;
	if (srcWidth != destWidth)
		return VI_ERROR_NSUP_VAR_WIDTH;
	if (srcWidth != 1 && srcWidth != 2 && srcWidth != 4 && srcWidth != 8)
		return VI_ERROR_INV_WIDTH;
	ViStatus status = mem_at(vi, srcSpace, srcOffset, (size_t)srcWidth, (size_t)length, &src);
	if (status >= 0)
		status = mem_at(vi, destSpace, destOffset, (size_t)destWidth, (size_t)length, &dest);
	if (status >= 0)
		memmove(dest, src, (size_t)srcWidth * (size_t)length);
	return status;
}

ViStatus viMoveEx(ViObject vi, int16_t srcSpace, int64_t srcOffset, int16_t srcWidth, int16_t destSpace, int64_t destOffset, int16_t destWidth, int32_t length)
{
	return viMove(vi, srcSpace, (uint64_t)srcOffset, srcWidth, destSpace, (uint64_t)destOffset, destWidth, length);
}

/* Shared memory: blocks of the register space handed out after the last block in use. */
ViStatus viMemAlloc(ViObject vi, int32_t size, uintptr_t *offset)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (s->fd >= 0)
		return VI_ERROR_NSUP_OPER;
	if (size <= 0 || size > MEM_SIZE)
		return VI_ERROR_INV_SIZE;
	device *d = s->dev;
	uint32_t at = 0;
	int slot = -1;
	pthread_mutex_lock(&g_mu);
	for (int i = 0; i < NALLOCS; i++)
		if (!d->alloc_size[i])
			slot = slot < 0 ? i : slot;
		else if (d->alloc_at[i] + d->alloc_size[i] > at)
			at = d->alloc_at[i] + d->alloc_size[i];
	ViStatus status = slot < 0 || at + (uint32_t)size > MEM_SIZE ? VI_ERROR_ALLOC : VI_SUCCESS;
	if (status == VI_SUCCESS) {
		d->alloc_at[slot] = at;
		d->alloc_size[slot] = (uint32_t)size;
		*offset = at;
	}
	pthread_mutex_unlock(&g_mu);
	return status;
}

ViStatus viMemAllocEx(ViObject vi, int32_t size, int64_t *offset)
{
	uintptr_t at = 0;
	ViStatus status = viMemAlloc(vi, size, &at);
	*offset = at;
	return status;
}

ViStatus viMemFree(ViObject vi, uintptr_t offset)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	ViStatus status = VI_ERROR_INV_OFFSET;
	pthread_mutex_lock(&g_mu);
	for (int i = 0; i < NALLOCS; i++)
		if (s->dev->alloc_size[i] && s->dev->alloc_at[i] == offset) {
			s->dev->alloc_size[i] = 0;
			status = VI_SUCCESS;
		}
	pthread_mutex_unlock(&g_mu);
	return status;
}

ViStatus viMemFreeEx(ViObject vi, int64_t offset)
{
	return viMemFree(vi, (uintptr_t)offset);
}

/* ---- VXI: word-serial commands, backplane triggers and signals ---- */

/* A memory-backed device answers a word-serial query with the last command it was sent. */
ViStatus viVxiCommandQuery(ViObject vi, int16_t mode, int32_t cmd, int32_t *response)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (s->intf != INTF_VXI && s->intf != INTF_GPIB_VXI)
		return VI_ERROR_NSUP_OPER;
	if (mode != 0x200 && mode != 0x202 && mode != 0x400 && mode != 0x402 && mode != 0x404 && mode != 2 && mode != 4)
		return VI_ERROR_INV_MODE;
	if (mode & 0x600)
		s->dev->command = mode & 0x200 ? cmd & 0xFFFF : cmd;
	*response = mode & 6 ? (mode & 2 ? s->dev->command & 0xFFFF : s->dev->command) : 0;
	return VI_SUCCESS;
}

/* The trigger status of a backplane: the lines of its mappings. */
static ViStatus trigger_status(session *s)
{
	uint32_t status = 0;
	for (int i = 0; i < 32; i++)
		status |= s->dev->trig_map[i] ? 1u << i | s->dev->trig_map[i] : 0;
	set_attr(&s->obj, A_VXI_TRIG_STATUS, status, NULL);
	return VI_SUCCESS;
}

ViStatus viMapTrigger(ViObject vi, int16_t trigSrc, int16_t trigDest, int16_t mode)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_VXI_TRIG_STATUS))
		return VI_ERROR_NSUP_OPER;
	if (!TRIGGER_LINE(trigSrc) || !TRIGGER_LINE(trigDest) || trigSrc == trigDest)
		return VI_ERROR_INV_LINE;
	if (mode)
		return VI_ERROR_INV_MODE;
	s->dev->trig_map[trigSrc] |= 1u << trigDest;
	return trigger_status(s);
}

ViStatus viUnmapTrigger(ViObject vi, int16_t trigSrc, int16_t trigDest)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_VXI_TRIG_STATUS))
		return VI_ERROR_NSUP_OPER;
	if (!TRIGGER_LINE(trigSrc) || (!TRIGGER_LINE(trigDest) && trigDest != -2 /* all */))
		return VI_ERROR_INV_LINE;
	uint32_t lines = trigDest == -2 ? ~0u : 1u << trigDest;
	if (!(s->dev->trig_map[trigSrc] & lines))
		return VI_ERROR_TRIG_NMAPPED;
	s->dev->trig_map[trigSrc] &= ~lines;
	return trigger_status(s);
}

ViStatus viAssertIntrSignal(ViObject vi, int16_t mode, int32_t statusID)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_VXI_TRIG_STATUS))
		return VI_ERROR_NSUP_OPER;
	return mode < -1 || mode > 7 ? VI_ERROR_INV_MODE : VI_SUCCESS;
}

/* SYSRESET is accepted; SYSFAIL is asserted (2) and deasserted (3). */
ViStatus viAssertUtilSignal(ViObject vi, int16_t line)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	if (!find_attr(&s->obj, A_VXI_VME_SYSFAIL_STATE))
		return VI_ERROR_NSUP_OPER;
	if (line < 1 || line > 3)
		return VI_ERROR_INV_LINE;
	if (line > 1)
		set_attr(&s->obj, A_VXI_VME_SYSFAIL_STATE, line == 2, NULL);
	return VI_SUCCESS;
}

/* ---- formatted I/O: buffered writes, viPrintf and viScanf ---- */

static ViStatus buffer_put(session *s, const void *data, size_t n)
{
	const unsigned char *p = data;
	ViStatus status = VI_SUCCESS;
	while (n && status >= 0) {
		size_t room = sizeof s->wbuf - s->wlen, part = n < room ? n : room;
		memcpy(s->wbuf + s->wlen, p, part);
		s->wlen += part;
		p += part;
		n -= part;
		if (s->wlen == sizeof s->wbuf)
			status = flush_write_buffer(s);
	}
	return status;
}

static ViStatus buffer_done(session *s, ViStatus status)
{
	if (status >= 0 && attr_value(s, A_WR_BUF_OPER_MODE) == 1)
		status = flush_write_buffer(s);
	return status;
}

ViStatus viBufWrite(ViObject vi, const unsigned char *buf, int32_t count, int32_t *retCount)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	ViStatus status = buffer_done(s, buffer_put(s, buf, (size_t)count));
	*retCount = status >= 0 ? count : 0;
	return status;
}

/* Binary data is sent big-endian unless the format says !ol. */
static void put_elements(session *s, const unsigned char *data, size_t count, size_t size, int little)
{
	for (size_t i = 0; i < count; i++)
		for (size_t b = 0; b < size; b++)
			buffer_put(s, data + i * size + (little ? b : size - 1 - b), 1);
}

static size_t element_size(char modifier)
{
	return modifier == 'h' ? 2 : modifier == 'l' || modifier == 'z' ? 4 : modifier == 'Z' ? 8 : 1;
}

ViStatus viPrintf(ViObject vi, const char *format, ...)
{
	session *s = get_session(vi);
	char text[64];
	if (!s)
		return VI_ERROR_INV_OBJECT;
	va_list ap;
	va_start(ap, format);
	ViStatus status = VI_SUCCESS;
	for (const char *f = format; *f && status >= 0; f++) {
		if (*f != '%') {
			status = buffer_put(s, f, 1);
			continue;
		}
		int star = 0, little = 0;
		char modifier = 0;
		for (f++; *f == '*' || *f == '!' || *f == 'h' || *f == 'l' || *f == 'z' || *f == 'Z'; f++) {
			if (*f == '*')
				star = 1;
			else if (*f == '!') {
				little = f[1] == 'o' && f[2] == 'l';
				f += 2;
			} else
				modifier = *f;
		}
		int count = star ? va_arg(ap, int) : 1;
		size_t size = element_size(modifier);
		switch (*f) {
		case '%':
			status = buffer_put(s, "%", 1);
			break;
		case 's': {
			const char *arg = va_arg(ap, const char *);
			status = buffer_put(s, arg, strlen(arg));
			break;
		}
		case 'd':
			snprintf(text, sizeof text, "%d", va_arg(ap, int));
			status = buffer_put(s, text, strlen(text));
			break;
		case 'b':
		case 'B':
		case 'y': {
			const unsigned char *data = va_arg(ap, const unsigned char *);
			if (*f == 'b') {
				char length[24];
				snprintf(length, sizeof length, "%zu", (size_t)count * size);
				snprintf(text, sizeof text, "#%zu%s", strlen(length), length);
				buffer_put(s, text, strlen(text));
			} else if (*f == 'B')
				buffer_put(s, "#0", 2);
			put_elements(s, data, (size_t)count, size, little);
			if (*f == 'B')
				buffer_put(s, "\n", 1);
			break;
		}
		default:
			status = VI_ERROR_INV_FMT;
		}
	}
	va_end(ap);
	return buffer_done(s, status);
}

typedef struct scanner { session *s; ViStatus error; } scanner;

/* The next character of the formatted read buffer; -1 at the end of the message or on an error. */
static int next_char(scanner *sc)
{
	session *s = sc->s;
	if (s->rpos < s->rlen)
		return s->rbuf[s->rpos++];
	if (s->rend || sc->error < 0)
		return -1;
	if (!s->rbuf)
		s->rbuf = malloc(4096);
	uint32_t n;
	ViStatus status = device_read(s, s->rbuf, 4096, &n, NULL);
	s->rlen = n;
	s->rpos = 0;
	s->rend = status != VI_SUCCESS_MAX_CNT;
	if (status < 0 && n == 0) {
		sc->error = status;
		return -1;
	}
	return s->rbuf[s->rpos++];
}

static void unread(scanner *sc, int c)
{
	if (c >= 0)
		sc->s->rpos--;
}

static int skip_space(scanner *sc)
{
	int c;
	while ((c = next_char(sc)) >= 0 && isspace(c))
		;
	return c;
}

static int number_text(scanner *sc, char *text, size_t size, int real)
{
	size_t n = 0;
	int c = skip_space(sc);
	while (c >= 0 && n + 1 < size && (isdigit(c) || ((c == '-' || c == '+') && (n == 0 || (real && (text[n - 1] == 'e' || text[n - 1] == 'E'))))
		|| (real && (c == '.' || c == 'e' || c == 'E')))) {
		text[n++] = (char)c;
		c = next_char(sc);
	}
	unread(sc, c);
	text[n] = 0;
	return n > 0;
}

static void get_elements(unsigned char *dest, const unsigned char *data, size_t count, size_t size, int little)
{
	for (size_t i = 0; i < count; i++)
		for (size_t b = 0; b < size; b++)
			dest[i * size + b] = data[i * size + (little ? b : size - 1 - b)];
}

ViStatus viScanf(ViObject vi, const char *format, ...)
{
	session *s = get_session(vi);
	if (!s)
		return VI_ERROR_INV_OBJECT;
	scanner sc = { s, flush_write_buffer(s) };
	size_t rest = s->rpos;
	while (rest < s->rlen && isspace(s->rbuf[rest]))
		rest++;
	if (rest >= s->rlen)
		s->rend = 0;
	va_list ap;
	va_start(ap, format);
	for (const char *f = format; *f && sc.error >= 0; f++) {
		int c;
		if (isspace((unsigned char)*f)) {
			unread(&sc, skip_space(&sc));
			continue;
		}
		if (*f != '%') {
			if ((c = next_char(&sc)) != (unsigned char)*f) {
				unread(&sc, c);
				break;
			}
			continue;
		}
		int suppress = 0, counted = 0, array = 0, little = 0, width = 0;
		char modifier = 0;
		for (f++;; f++) {
			if (*f == '*') suppress = 1;
			else if (*f == '#') counted = 1;
			else if (*f == ',') array = 1;
			else if (*f == '!') { little = f[1] == 'o' && f[2] == 'l'; f += 2; }
			else if (*f == 'h' || *f == 'l' || *f == 'z' || *f == 'Z') modifier = *f;
			else if (isdigit((unsigned char)*f)) width = width * 10 + (*f - '0');
			else break;
		}
		int *countp = counted ? va_arg(ap, int *) : NULL;
		int max = countp ? *countp : width ? width : 1;
		size_t size = element_size(modifier);
		int n = 0;
		char text[128];
		switch (*f) {
		case 'c': {
			char *dest = suppress ? NULL : va_arg(ap, char *);
			for (; n < max && (c = next_char(&sc)) >= 0; n++)
				if (dest)
					dest[n] = (char)c;
			break;
		}
		case 's':
		case 't':
		case 'T':
		case '[': {
			char set[256] = { 0 };
			int negate = 0;
			if (*f == '[') {
				if (*++f == '^') { negate = 1; f++; }
				for (; *f && *f != ']'; f++)
					set[(unsigned char)*f] = 1;
			}
			char *dest = suppress ? NULL : va_arg(ap, char *);
			int limit = countp ? max - 1 : 1 << 30;
			c = *f == 's' ? skip_space(&sc) : next_char(&sc);
			for (; c >= 0 && n < limit; c = next_char(&sc)) {
				if ((*f == 's' && isspace(c)) || (*f == ']' && set[c] == negate)) break;
				if (dest) dest[n] = (char)c;
				n++;
				if (*f == 'T' && c == '\n') { c = -1; break; }
			}
			if (*f != 't' && *f != 'T')
				unread(&sc, c);
			if (dest) dest[n] = 0;
			break;
		}
		case 'd':
		case 'f': {
			unsigned char *dest = suppress ? NULL : va_arg(ap, unsigned char *);
			int real = *f == 'f';
			size_t esize = real ? (modifier == 'l' ? 8 : 4) : (modifier == 'h' ? 2 : 4);
			for (; n < (array ? max : 1); n++) {
				if (n > 0) {
					if ((c = next_char(&sc)) != ',') { unread(&sc, c); break; }
				}
				if (!number_text(&sc, text, sizeof text, real))
					break;
				if (!dest)
					continue;
				if (real && esize == 8) { double v = strtod(text, NULL); memcpy(dest + n * esize, &v, 8); }
				else if (real) { float v = strtof(text, NULL); memcpy(dest + n * esize, &v, 4); }
				else if (esize == 2) { int16_t v = (int16_t)strtol(text, NULL, 10); memcpy(dest + n * esize, &v, 2); }
				else { int32_t v = (int32_t)strtol(text, NULL, 10); memcpy(dest + n * esize, &v, 4); }
			}
			break;
		}
		case 'b':
		case 'y': {
			unsigned char *dest = suppress ? NULL : va_arg(ap, unsigned char *);
			size_t length = (size_t)max * size, got = 0;
			int indefinite = 0;
			if (*f == 'b') {
				if (skip_space(&sc) != '#' || (c = next_char(&sc)) < '0' || c > '9') { sc.error = sc.error < 0 ? sc.error : VI_ERROR_INV_FMT; break; }
				int digits = c - '0';
				indefinite = digits == 0;
				length = 0;
				for (int i = 0; i < digits && (c = next_char(&sc)) >= 0; i++)
					length = length * 10 + (size_t)(c - '0');
			}
			unsigned char *raw = malloc(indefinite ? 1 << 20 : length + 1);
			for (; (indefinite ? got < (1u << 20) : got < length) && (c = next_char(&sc)) >= 0; got++)
				raw[got] = (unsigned char)c;
			if (indefinite && got > 0 && raw[got - 1] == '\n')
				got--;
			n = (int)(got / size) < max ? (int)(got / size) : max;
			if (dest)
				get_elements(dest, raw, (size_t)n, size, little);
			free(raw);
			break;
		}
		default:
			sc.error = VI_ERROR_INV_FMT;
		}
		if (countp)
			*countp = n;
	}
	va_end(ap);
	return sc.error < 0 ? sc.error : VI_SUCCESS;
}
