/* Stand-in for the card reader's RHReadCard.dll, which drives a device that is not here.
   The card lying on the reader is the first line of card.txt in the working directory. */
#include <stdio.h>
#include <string.h>

static char cardNo[256];

/* With a card: points *pCardNo at its number and returns 1; else sets it to null and returns 0. */
int gf_ReadCardNo(char **pCardNo)
{
    FILE *file = fopen("card.txt", "r");
    *pCardNo = NULL;
    cardNo[0] = '\0';
    if (file == NULL)
    {
        return 0;
    }
    fgets(cardNo, sizeof(cardNo), file);
    fclose(file);
    cardNo[strcspn(cardNo, "\r\n")] = '\0';
    if (cardNo[0] == '\0')
    {
        return 0;
    }
    *pCardNo = cardNo;
    return 1;
}
