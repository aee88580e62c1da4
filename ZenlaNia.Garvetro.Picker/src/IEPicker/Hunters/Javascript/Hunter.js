// Base of every site hunter. A hunter script (one per site, from the hunter folder) sets
// garvetroHunter to a Hunter and overrides identify, scan, send and, if needed, cleanUp.
//   identify(): number of references on the page (0: not this hunter's page)
//   scan():     a References list of the references on the page (shortTitle, id)
//   send(ids):  the records of the ids (one per line) in importFormat, or lines "StartDownload:<url>"
//   cleanUp(t): the records text before import
function Hunter(id, name) {
    this.id = id || "";
    this.name = name || "";
    this.version = "1";
    this.iePickerMinVersion = "";
    this.importFormat = "RIS";
    this.priority = 0;
    this.enabled = true;
}
Hunter.prototype.identify = function () {
    return 0;
};
Hunter.prototype.scan = function () {
    return new References();
};
Hunter.prototype.send = function (ids) {
    return "";
};
Hunter.prototype.cleanUp = function (text) {
    return text;
};
var garvetroHunter = null;
function getHunter() {
    return garvetroHunter;
}
