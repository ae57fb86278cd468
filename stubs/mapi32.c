/* Stand-in for the mail client behind MAPI32.DLL's MAPISendMail, which this machine lacks.
 * As the client's compose window would, it shows the message: it writes the subject, the body and
 * each attachment's name and path to standard output, and returns 0 (success).
 * The layouts follow MapiMessage and MapiFileDesc in src/Results/SendEmailHelper.cs. */
#include <stdio.h>

typedef struct {
	int reserved;
	int flags;
	int position;
	char *path;
	char *name;
	void *type;
} MapiFileDesc;

typedef struct {
	int reserved;
	char *subject;
	char *noteText;
	char *messageType;
	char *dateReceived;
	char *conversationID;
	int flags;
	void *originator;
	int recipCount;
	void *recips;
	int fileCount;
	MapiFileDesc *files;
} MapiMessage;

int MAPISendMail(void *session, void *uiParam, MapiMessage *message, int flags, int reserved)
{
	int i;
	printf("MAPISendMail: new message\n");
	printf("Subject: %s\n", message->subject ? message->subject : "");
	printf("Body: %s\n", message->noteText ? message->noteText : "");
	for (i = 0; i < message->fileCount; i++)
		printf("Attachment: %s (%s)\n", message->files[i].name, message->files[i].path);
	fflush(stdout);
	return 0;
}
